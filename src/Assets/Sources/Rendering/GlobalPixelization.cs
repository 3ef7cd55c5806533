/*
 * Pixelates the parts of the frame chosen by a layer mask. Before the host camera renders, a
 * hidden helper camera copies the main camera and renders only the cullingMask layers with a
 * replacement shader into a temporary point-filtered texture. OnRenderImage then passes that mask
 * and PixelPerMeters to the effect material, blits, and releases the texture. The mask therefore
 * exists only between those two callbacks in the same frame.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityStandardAssets.ImageEffects;

[RequireComponent(typeof(Camera))]
public class GlobalPixelization: ImageEffectBase
{
    [SerializeField]
    public Shader shaderReplacement;
    [SerializeField]
    LayerMask cullingMask;
    public float PixelPerMeters = 12;

    readonly Color renderBackground = new Color(0, 0, 0, 0);

    RenderTexture renderTexture;
    Camera renderCamera;
    Camera mainCamera;

    protected override void Start()
    {
        mainCamera = ComponentSingleton<CameraManager>.Instance.MainCamera;
        SetupCamera();
    }

    void SetupCamera()
    {
        var generatedCam = new GameObject("PixelizationCamera");
        renderCamera = generatedCam.AddComponent<Camera>();
        // Disabled so that it renders only when OnPreRender calls RenderWithShader.
        renderCamera.enabled = false;
    }

    void OnPreRender ()
    {
        if (!enabled || !gameObject.activeInHierarchy)
        {
            return;
        }

        // Releases any mask left over from a frame in which OnRenderImage did not run.
        CleanRenderTexture();

        renderTexture = RenderTexture.GetTemporary(mainCamera.pixelWidth, mainCamera.pixelHeight, 16
            , RenderTextureFormat. ARGB32);
        renderTexture.filterMode = FilterMode.Point;
        renderTexture.wrapMode = TextureWrapMode.Clamp;
        
        renderCamera.CopyFrom(mainCamera);
        renderCamera.clearFlags = CameraClearFlags.SolidColor;
        // Transparent black background, so pixels without masked layers have zero alpha in the
        // mask.
        renderCamera.backgroundColor = renderBackground;
        renderCamera.cullingMask = (int)cullingMask;
        // An event mask of 0 keeps the helper camera from receiving mouse events.
        renderCamera.eventMask = 0;
        renderCamera.targetTexture = renderTexture;
        renderCamera.RenderWithShader(shaderReplacement, null);
    }

    // Called by camera to apply image effect
    void OnRenderImage (RenderTexture source, RenderTexture destination)
    {
        material.SetTexture("_MaskTex", renderTexture);
        material.SetFloat("_PixelPerMeters", PixelPerMeters);
        Graphics.Blit(source, destination, material);
        CleanRenderTexture();
    }

    protected void OnEnable ()
    {
        // Keeps the helper camera disabled on re-enable, since its rendering is driven only from
        // OnPreRender.
        if (renderCamera != null)
        {
            renderCamera.enabled = false;
        }
    }

    protected override void OnDisable ()
    {
        if (renderCamera != null)
        {
            renderCamera.enabled = false;

            if (renderTexture)
            {
                DestroyImmediate (renderTexture);
            }
            CleanRenderTexture();
        }
        base.OnDisable();
    }

    void CleanRenderTexture()
    {
        if (renderTexture != null)
        {
            RenderTexture.ReleaseTemporary(renderTexture);
            renderTexture = null;
        }
    }
}
