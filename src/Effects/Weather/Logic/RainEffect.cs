/*
 * Drives the screen-wide rain. On creation or spawn, it binds a near quad and follower to the main
 * camera and a far pair to the middleground camera, and can start the rain sound, which stops
 * whenever the component is disabled. UpdateSettings sends the shader values to every listed
 * renderer. On despawn, the component is reset through its saved reset snapshot.
 */
using UnityEngine;

public class RainEffect : BaseComponent
{
    [SerializeField]
    private bool playSound = true;
    [SerializeField]
    private Follower nearCameraFollower;

    [SerializeField]
    private ScreenQuad nearScreenQuad;

    [SerializeField]
    private Follower farCameraFollower;

    [SerializeField]
    private ScreenQuad farScreenQuad;

    [SerializeField]
    private Renderer[] renderers;

    protected override void OnCreate()
    {
        // Runs the spawn setup on creation too, so a first-created instance gets the same camera
        // binding and sound as a spawned one.
        OnSpawned();
    }

    void OnSpawned()
    {
        Init();

        if (playSound)
        {
            GameSoundManager.Instance.PlayRain(true);
        }
    }

    void Init()
    {
        nearScreenQuad.TargetCamera = CameraManager.Instance.MainCamera;
        nearCameraFollower.Target = CameraManager.Instance.MainCamera.transform;
        farScreenQuad.TargetCamera = CameraManager.Instance.MiddlegroundCamera;
        farCameraFollower.Target = CameraManager.Instance.MiddlegroundCamera.transform;
    }

    public void UpdateSettings(float intensity, float length, float angle, Vector2 speed, Vector4 density)
    {
        for (int i = 0; i < renderers.Length; i++)
        {
            // Reading .material gives this renderer its own material instance, so the values
            // change only the listed renderers and not the shared asset.
            Material material = renderers[i].material;
            material.SetFloat("_Intensity", intensity);
            material.SetFloat("_StreakLengh", length);
            material.SetFloat("_Angle", angle);
            material.SetFloat("_SpeedX", speed.x);
            material.SetFloat("_SpeedY", speed.y);
            material.SetVector("_Density", density);
        }
    }

    public void OnDisable()
    {
        if (ApplicationClosing)
        {
            return;
        }

        GameSoundManager.Instance.PlayRain(false);
    }

    void OnDespawned()
    {
        Reset<ResetRainEffect, RainEffect>(this);
    }

    public override IResetComponent<BaseComponent> Save()
    {
        ResetRainEffect save = new ResetRainEffect();
        save.Save(this);
        return save;
    }

    /// <summary>
    /// Adds no state of its own, so saving and resetting cover only the base component's fields.
    /// </summary>
    protected class ResetRainEffect : ResetBaseComponent, IResetComponent<RainEffect>
    {
        public void Save(RainEffect component)
        {
            base.Save(component);
        }

        public void Reset(RainEffect component)
        {
            base.Reset(component);
        }
    }
}
