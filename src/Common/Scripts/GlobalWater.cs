/*
 * Builds a water overlay for the main camera. First, the layers in cullingMask are rendered with a
 * replacement shader into a point-filtered mask texture. Then OnRenderImage blits the camera image
 * through the effect material with that mask, the far-plane corner rays and the water, particle
 * and wave settings. A hidden helper camera made in Start draws the mask in OnPreRender, and
 * OnRenderImage releases it after the blit, so each mask lasts one frame. The component turns
 * itself off after setup and acts only once it is re-enabled.
 */
using System;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

[RequireComponent(typeof(Camera))]
public class GlobalWater : ImageEffectBase
{
    public float PixelSize = 0.02f;

    public Shader shaderReplacement;

    [SerializeField]
    private LayerMask cullingMask;

    [Space(10)]
    public Color WaterLineColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public Color WaterFillColor = new Color(1.0f, 1.0f, 1.0f, 0.5f);

    public Color ParticleColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    public Vector4 ParticleDensity = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
    public Vector4 ParticlePeriod = new Vector4(0.1f, 0.1f, 0.1f, 0.1f);
    public Vector4 ParticleAmplitude = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
    public Vector4 ParticleSpeed = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
    public float ParticleGlobalSize = 1.0f;

    [Space(10)]
    public Texture2D ParticleTex;

    [Space(10)]
    public Texture2D WaveTex;

    public Vector4 WaveTex_ST = new Vector4(1.0f, 1.0f, 0.0f, 0.0f);
    public float WaveBumpiness = 1.0f;

    public Vector4 WaveDirection = new Vector4(0.5f, 0.5f, -0.5f, 0.5f);

    public float WaveSpeed1 = 1.0f;
    public float WaveSpeed2 = 1.0f;

    /// <summary>
    /// Fully transparent black marks the mask pixels where no object on the culling layers is
    /// drawn.
    /// </summary>
    private readonly Color renderBackground = new Color(0, 0, 0, 0);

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
        GameObject cameraObject = new GameObject("WaterEffectCamera");
        renderCamera = cameraObject.AddComponent<Camera>();
        renderCamera.enabled = false;
    }

    private void OnPreRender()
    {
        if (!enabled || !gameObject.activeInHierarchy)
        {
            return;
        }

        CleanRenderTexture();
        renderTexture = RenderTexture.GetTemporary(mainCamera.pixelWidth, mainCamera.pixelHeight, 16, RenderTextureFormat.ARGB32);
        // Point filtering and clamping keep mask samples from blending between neighbouring pixels
        // or wrapping at the screen edges.
        renderTexture.filterMode = FilterMode.Point;
        renderTexture.wrapMode = TextureWrapMode.Clamp;
        renderCamera.CopyFrom(mainCamera);
        renderCamera.clearFlags = CameraClearFlags.SolidColor;
        renderCamera.backgroundColor = renderBackground;
        renderCamera.cullingMask = (int)cullingMask;
        renderCamera.eventMask = 0;
        renderCamera.targetTexture = renderTexture;
        renderCamera.RenderWithShader(shaderReplacement, null);
    }
     
    private void OnRenderImage(RenderTexture source, RenderTexture destination) {

        // Requests a depth texture from the main camera each time the effect runs; this setting
        // stays on afterwards, since nothing in this class resets it.
        mainCamera.depthTextureMode = DepthTextureMode.Depth;

        Transform cameraTransform = mainCamera.transform;
        float camNear = mainCamera.nearClipPlane;
        float camFar = mainCamera.farClipPlane;
        float camFov = mainCamera.fieldOfView;
        float camAspect = mainCamera.aspect;

        Matrix4x4 frustumCorners = Matrix4x4.identity;

        // fieldOfView is the vertical angle, so its half-tangent gives the vertical extent at the
        // near plane, and multiplying by aspect gives the horizontal one. Example: fov 60, aspect
        // 1 and near 1 give tan 30° ≈ 0.577, so toRight and toTop are each about 0.577 long.
        float fovWHalf = camFov * 0.5f;

        Vector3 toRight = cameraTransform.right * camNear * Mathf.Tan(fovWHalf * Mathf.Deg2Rad) * camAspect;
        Vector3 toTop = cameraTransform.up * camNear * Mathf.Tan(fovWHalf  * Mathf.Deg2Rad);

        Vector3 topLeft = cameraTransform.forward * camNear - toRight + toTop;
        // Each corner ray is normalised and then stretched to this length, which is the distance
        // from the camera to a far-plane corner. With the numbers above, |topLeft| ≈ 1.29, and a
        // far plane of 100 gives camScale ≈ 129. All four corners share this length because they
        // differ only in the signs of toRight and toTop.
        float camScale = topLeft.magnitude * camFar/camNear;

        topLeft.Normalize();
        topLeft *= camScale;

        Vector3 topRight = cameraTransform.forward * camNear + toRight + toTop;
        topRight.Normalize();
        topRight *= camScale;

        Vector3 bottomRight = cameraTransform.forward * camNear + toRight - toTop;
        bottomRight.Normalize();
        bottomRight *= camScale;

        Vector3 bottomLeft = cameraTransform.forward * camNear - toRight - toTop;
        bottomLeft.Normalize();
        bottomLeft *= camScale;

        // Rows hold world-space offsets from the camera position, in the order top-left,
        // top-right, bottom-right, bottom-left.
        frustumCorners.SetRow(0, topLeft);
        frustumCorners.SetRow(1, topRight);
        frustumCorners.SetRow(2, bottomRight);
        frustumCorners.SetRow(3, bottomLeft);

        material.SetTexture("_MaskTex", renderTexture);
        material.SetFloat("_PixelSize", PixelSize);
        material.SetMatrix("_FrustumCornersWS", frustumCorners);

        material.SetColor("_WaterLineColor", WaterLineColor);
        material.SetColor("_WaterFillColor", WaterFillColor);

        material.SetTexture("_ParticleTex", ParticleTex);
        material.SetColor("_ParticleColor", ParticleColor);
        material.SetVector("_ParticleDensity", ParticleDensity);
        material.SetVector("_ParticlePeriod", ParticlePeriod);
        material.SetVector("_ParticleAmplitude", ParticleAmplitude);
        material.SetVector("_ParticleSpeed", ParticleSpeed);
        material.SetFloat("_ParticleGlobalSize", ParticleGlobalSize);

        material.SetTexture("_WaveTex", WaveTex);
        material.SetVector("_WaveTex_ST", WaveTex_ST);
        material.SetFloat("_WaveBumpiness", WaveBumpiness);
        material.SetVector("_WaveDirection", WaveDirection);
        material.SetFloat("_WaveSpeed1", WaveSpeed1);
        material.SetFloat("_WaveSpeed2", WaveSpeed2);

        Graphics.Blit(source, destination, material);

        // Releasing the mask after the blit ends its one-frame lifetime; OnPreRender acquires a
        // fresh one on the next frame.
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
