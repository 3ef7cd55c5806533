/*
 * Shows a pooled alert effect and optionally runs a timer, after which Update sets the alarm
 * animation inactive. StartAlert spawns the effect under this transform only when playAlert is set
 * and no effect is already shown; a positive duration starts the timer. StopAlert stops the timer
 * and despawns the effect, but only when playAlert is set. When the pool despawns the alarm, the
 * saved reset state is restored, the effect reference is dropped and the timer is stopped.
 */
using UnityEngine;

/// <summary>
/// Encapsulates the alert alarm behaviour
/// </summary>
[SerializeInEditor]
public class Alarm : BaseComponent
{
    [SerializeField]
    private ActivableAnimationController animation;
    /// <summary>
    /// Alert prefab
    /// </summary>
    [SerializeField]
    private Transform alertPrefab;

    [SerializeField, SerializeInEditor]
    private float duration;

    [SerializeField, SerializeInEditor]
    private bool playAlert = true;

    /// <summary>
    /// Timer controlling how long the alarm stays active
    /// </summary>
    private Timer activeTimer;

    /// <summary>
    /// Alert fx
    /// </summary>
    private Transform alert;

    /// <summary>
    /// Event for starting an alert.
    /// </summary>
    public void StartAlert()
    {
        // The null check keeps a repeated StartAlert from spawning a second effect.
        if (playAlert && alert == null)
        {
            var poolmanager = ComponentSingleton<GamePoolManager>.Instance;
            alert = poolmanager.Spawn(alertPrefab, transform, new Vector3(0.0f, -0.1f, 0.0f), default(Quaternion), true, true);
        }

        // A duration of zero or less starts no timer, so the animation is never set inactive by
        // Update.
        if (duration > 0)
            activeTimer.Start(duration);
    }

    public void Update()
    {
        if (activeTimer.IsComplete())
            animation.SetInactive();
    }

    /// <summary>
    /// Event for stopping an alert.
    /// </summary>
    public void StopAlert()
    {
        if (playAlert)
        {
            activeTimer.Stop();
            if (alert != null)
            {
                ComponentSingleton<GamePoolManager>.Instance.Despawn(alert);
                alert = null;
            }
        }
    }

    private void OnDespawned()
    {
        Reset<ResetAlarm, Alarm>(this);
    }

    public override IResetComponent<BaseComponent> Save()
    {
        var reset = new ResetAlarm();
        reset.Save(this);
        return reset;
    }

    protected class ResetAlarm : ResetBaseComponent, IResetComponent<Alarm>
    {
        public void Save(Alarm component)
        {
            base.Save(component);
        }

        public void Reset(Alarm component)
        {
            base.Reset(component);

            // Dropping the reference lets the next StartAlert spawn a fresh effect.
            component.alert = null;
            component.activeTimer.Stop();
        }
    }
}
