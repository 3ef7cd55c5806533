/*
 * Drives a temporal anomaly's visuals. Init creates the property block and must run before
 * UpdateMode, which tints the renderer's _EdgeColor and the particles' start color to match the
 * anomaly's time mode. OnTimeChanged, called by the anomaly, toggles the animator in pause mode
 * and starts the particles when time is nonzero. Update steps the particles by unscaled time while
 * the game time scale is near zero.
 */
using UnityEngine;

[SerializeInEditor]
public class TemporalAnimationController : BaseComponent
{
    [SerializeField]
    private TemporalAnomaly anomaly;
    [SerializeField]
    private Animator animatorController;
    [SerializeField]
    private Renderer renderer;
    [SerializeField]
    private ParticleSystem particles;
    [SerializeField]
    private Color pauseModeColor;
    [SerializeField]
    private Color forwardModeColor;

    private MaterialPropertyBlock propertyBlock;

    public void Init()
    {
        propertyBlock = new MaterialPropertyBlock();

        animatorController.SetBool("IsActive", true);
        UpdateMode();
    }

    private void Update()
    {
        // Below a timeScale of 0.01 the particles barely advance, so in pause mode they are
        // simulated by real elapsed time, including children and without restarting.
        if(anomaly.CurrentTimeMode == TemporalAnomaly.TimeMode.MoveOnPause && !particles.isPaused && Time.timeScale < 0.01f)
        {
            particles.Simulate(Time.unscaledDeltaTime, true, false);
        }
    }

    public void UpdateMode()
    {
        renderer.GetPropertyBlock(propertyBlock);

        var main = this.particles.main;
        switch (anomaly.CurrentTimeMode) {
            case TemporalAnomaly.TimeMode.MoveOnPause:
                propertyBlock.SetColor("_EdgeColor", pauseModeColor);
                main.startColor = pauseModeColor;
                break;
            case TemporalAnomaly.TimeMode.MoveOnFastFoward:
                propertyBlock.SetColor("_EdgeColor", forwardModeColor);
                main.startColor = forwardModeColor;
                break;
        }

        renderer.SetPropertyBlock(propertyBlock);
    }

    public void OnTimeChanged(float time)
    {
        // Any nonzero time counts as active. For example, time 0 sets IsActive false in pause mode
        // and never starts the particles.
        bool active = time != 0;

        if(anomaly.CurrentTimeMode == TemporalAnomaly.TimeMode.MoveOnPause)
        {
            animatorController.SetBool("IsActive", active);
        }

        if(!particles.isPlaying && active)
        {
            particles.Play();
        }
    }
}
