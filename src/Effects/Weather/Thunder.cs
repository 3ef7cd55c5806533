/*
 * Runs random thunder. A frequency timer fires after a random delay within frequency. Each firing
 * rolls visibilityChances to decide whether a lightning effect appears near the top of the sky
 * camera's view, then starts a lightning timer of length duration and plays a delayed thunder
 * sound. While the lightning timer runs, the curves are sampled at the elapsed fraction to set the
 * global _AmbientLightning and, for visible strikes, the rim light intensity. When it ends, the
 * rim light is switched off and the value returns to 0.
 */
using UnityEngine;

[SerializeInEditor("Thunder")]
public class WeatherThunder : BaseComponent, IEditorUpdate
{
    [SerializeInEditor]
    [SerializeField]
    private Range frequency = new Range(5f, 20f);

    [SerializeInEditor]
    [SerializeField]
    private float duration = 1f;

    [SerializeInEditor]
    [SerializeField, Range(0f, 100f)]
    private float visibilityChances = 75f;

    [SerializeField]
    private VisualEffect lightningEffect;

    [SerializeInEditor]
    [SerializeField]
    private Range soundDelay;

    [SerializeField]
    private AnimationCurve frontLightningAmbientAnimation;

    [SerializeField]
    private AnimationCurve backLightningAmbientAnimation;

    [SerializeField]
    private Timer frequencyTimer;

    [SerializeField]
    private Timer lightningTimer;

    private Camera camera;
    private GlobalRimLight rimLight;
    private float ambientModifier;
    private bool lightningVisible;

    private void Start()
    {
        camera = CameraManager.Instance.SkyCamera;
        rimLight = CameraManager.Instance.GlobalRimLight;
        // The rim light starts disabled and at zero intensity; Update enables it only during
        // visible strikes.
        rimLight.enabled = false;
        rimLight.Intensity = 0f;
        rimLight.Size = 0.005f;
        StartTimers();
    }

    void StartTimers()
    {
        frequencyTimer.Start(UnityEngine.Random.Range(frequency.MinValue, frequency.MaxValue));
    }

    private void SetAmbient(float value)
    {
        Shader.SetGlobalFloat("_AmbientValue", value);
    }

    private void Update()
    {
        if (frequencyTimer.IsComplete())
        {
            lightningVisible = Random.Range(0f, 100f) < visibilityChances;

            if (lightningVisible)
            {
                // Viewport x of 0.1 to 0.9 and y of 0.85 to 1.1 place the strike across the upper
                // edge of the sky view, possibly just above it, at depth 15.
                Vector3 position = camera.ViewportToWorldPoint(new Vector3(Random.Range(0.1f, 0.9f), Random.Range(0.85f, 1.1f), 15f));
                EffectManager.Instance.PlayEffect(lightningEffect).localPosition = position;
            }

            lightningTimer.Start(duration);
            SoundManager.PlayOneShotDelayed("event:/Environment/Env_Thunder", soundDelay.GetRandom(), transform.position);
            // Starting the next delay here means intervals are measured from each firing.
            StartTimers();
        }

        if (lightningTimer.Started)
        {
            if (!lightningTimer.IsComplete())
            {
                if (lightningVisible)
                {
                    rimLight.enabled = true;
                    // Visible strikes use the back curve for ambient and the front curve for the
                    // rim light, while unseen strikes use the front curve for ambient only.
                    // Example: 0.25 s into a 1 s timer, the curves are sampled at 0.25.
                    ambientModifier = backLightningAmbientAnimation.Evaluate(lightningTimer.Timespan / lightningTimer.CurrentDuration);
                    rimLight.Intensity = frontLightningAmbientAnimation.Evaluate(lightningTimer.Timespan / lightningTimer.CurrentDuration);
                }
                else
                {
                    ambientModifier = frontLightningAmbientAnimation.Evaluate(lightningTimer.Timespan / lightningTimer.CurrentDuration);
                }

                Shader.SetGlobalFloat("_AmbientLightning", ambientModifier);
            }
            else
            {
                rimLight.enabled = false;
                Shader.SetGlobalFloat("_AmbientLightning", 0f);
            }
        }
    }

    public void OnDestroy()
    {
        if (!ApplicationClosing)
        {
            SetAmbient(LevelSettings.Instance.AmbientLight);
        }
    }

    public void OnEditorOpen()
    {
    }

    public void OnEditorUpdate()
    {
    }

    public void OnEditorClose()
    {
    }
}
