/*
 * Renders the layers in cullingMask into a temporary mask texture with a replacement shader, then
 * passes that mask, the light vector, intensity and size to the effect material when blitting the
 * main camera's image. A hidden helper camera, made in Start, draws the mask in OnPreRender.
 * OnRenderImage uses the mask and then releases it, so each mask lives for one frame. The
 * component turns itself off after setup and does nothing until something enables it again.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

[RequireComponent(typeof(Camera))]
public class GlobalRimLight : ImageEffectBase
{
    [SerializeField]
    private LayerMask cullingMask;

    public Shader shaderReplacement;

    public Vector4 LightVector = new Vector4(0f, -1f, 0f, 0f);
    public float Intensity = 1f;
    public float Size = 0.005f;

    /// <summary>
    /// Mid-grey with zero alpha fills the mask wherever no object on the culling layers is drawn.
    /// </summary>
    private readonly Color renderBackground = new Color(0.5f, 0.5f, 0.5f, 0);

    private RenderTexture renderTexture;
    private Camera renderCamera;
    private Camera mainCamera;

    protected override void Start()
    {
        mainCamera = CameraManager.Instance.MainCamera;
        SetupCamera();
        enabled = false;
    }

    private void SetupCamera()
    {
        GameObject cameraObject = new GameObject("EffectCamera");
        renderCamera = cameraObject.AddComponent<Camera>();
        // The helper camera stays disabled so it renders only through the explicit
        // RenderWithShader call, never on its own.
        renderCamera.enabled = false;
    }

    private void OnPreRender()
    {
        if (!enabled || !gameObject.activeInHierarchy)
        {
            return;
        }

        // Releases any mask left over from a frame whose OnRenderImage did not run, so temporary
        // textures do not pile up.
        CleanRenderTexture();
        renderTexture = RenderTexture.GetTemporary(mainCamera.pixelWidth, mainCamera.pixelHeight, 16, RenderTextureFormat.ARGB32);
        renderCamera.CopyFrom(CameraManager.Instance.MainCamera);
        renderCamera.clearFlags = CameraClearFlags.SolidColor;
        renderCamera.backgroundColor = renderBackground;
        renderCamera.cullingMask = (int)cullingMask;
        renderCamera.eventMask = 0;
        renderCamera.targetTexture = renderTexture;
        renderCamera.RenderWithShader(shaderReplacement, null);
    }

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        material.SetTexture("_MaskTex", renderTexture);
        material.SetVector("_LightVector", LightVector);
        material.SetFloat("_RimIntensity", Intensity);
        material.SetFloat("_RimSize", Size);

        Graphics.Blit(source, destination, material);

        CleanRenderTexture();
    }

    protected void OnEnable()
    {
        if (renderCamera != null)
        {
            renderCamera.enabled = false;
        }
    }

    protected override void OnDisable()
    {
        if (renderCamera != null)
        {
            renderCamera.enabled = false;

            if (renderTexture)
            {
                DestroyImmediate(renderTexture);
            }

            CleanRenderTexture();
        }

        base.OnDisable();
    }

    private void CleanRenderTexture()
    {
        if (renderTexture != null)
        {
            RenderTexture.ReleaseTemporary(renderTexture);
            renderTexture = null;
        }
    }
}
