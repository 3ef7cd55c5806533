/*
 * Wraps the global time scale with a lock, clamping and a saved value used for pausing. Lockable
 * methods check allowTimeChange, while the Force variants bypass it. All changes go through
 * ForceTimeScale, which clamps to TimescaleRange, notifies OnTimescaleChanged and clears the saved
 * value once time runs again. StopTime can save the current scale so that ResumeTime restores it.
 */
using System;
using UnityEngine;

/// <summary>
/// Component that manages global timescale
/// </summary>
public class TimeManager : ComponentSingleton<TimeManager>
{
    [SerializeField, Tooltip("When using IncreaseTimescale, timestep is used to snap time to nearest step")]
    private float timestep = 1;

    private bool allowTimeChange = true;
    /// <summary>
    /// Saved scale as a whole number, with -1 meaning none; fractions truncate, so 0.5 saves as 0
    /// and 1.5 as 1.
    /// </summary>
    private int savedTime = -1;

    #region Properties
        
    public void LockTimeChange(bool state)
    {
        allowTimeChange = !state;
    }

    public bool IsStopped()
    {
        // Any scale below 0.01 counts as stopped.
        return (Math.Abs(TimeScale) < 0.01f);
    }

    public void StopTime(bool save = false, bool force = false)
    {
        if (allowTimeChange || force)
        {
            if (save)
                SaveCurrentTime();
            ForceStopTime();
        }
    }

    public void ForceStopTime()
    {
        ForceTimeScale(0f);
    }

    /// <summary>
    /// Stopping saves the current scale. Resuming passes allowZero false, so a saved 0 resumes at 1
    /// instead of leaving time stopped.
    /// </summary>
    public void ToggleStopTime()
    {
        if (allowTimeChange)
        {
            if (MathHelper.AlmostEquals(Time.timeScale, 0))
            {
                ResumeTime(false);
            }
            else
            {
                StopTime(true);
            }
        }
    }

    /// <summary>
    /// Ignores the lock and stops without saving, so the later resume uses a value saved earlier,
    /// if any, or else 1.
    /// </summary>
    public void ForceToggleStopTime()
    {
        if (MathHelper.AlmostEquals(Time.timeScale, 0))
        {
            ResumeTime();
        }
        else
        {
            ForceStopTime();
        }
    }

    /// <summary>
    /// Current timescale
    /// </summary>
    public float TimeScale
    {
        get { return Time.timeScale; }
        set { if (allowTimeChange) ForceTimeScale(Mathf.Max(0, value)); }
    }

    /// <summary>
    /// Current timescale
    /// </summary>
    public float ForcedTimeScale
    {
        get { return Time.timeScale; }
        set { ForceTimeScale(Mathf.Max(0, value)); }
    }

    [SerializeField] private Range timescaleRange;
    public Range TimescaleRange { get { return timescaleRange; } }

    #endregion

    #region Methods

    /// <summary>
    /// A zero delta matches neither branch and passes 0 on, which stops time; a negative result is
    /// clamped by ForceTimeScale.
    /// </summary>
    public void IncreaseTimescale(float timeScale)
    {
        if (allowTimeChange)
        {
            if (timeScale > 0)
            {
                timeScale = MathHelper.CeilTo(Time.timeScale + timeScale, timestep);
            }
            else if (timeScale < 0)
            {
                timeScale = MathHelper.FloorTo(Time.timeScale + timeScale, timestep);
            }

            ForceTimeScale(timeScale);
        }
    }

    /// <summary>
    /// Forces timescale value
    /// </summary>
    public void ForceTimeScale(float newTime)
    {
        // The previous scale is truncated to an int before being sent to listeners, while the new
        // one keeps its fraction.
        int previousTime = (int)Time.timeScale;
        Time.timeScale = newTime = TimescaleRange.Clamp(newTime);

        if (OnTimescaleChanged != null)
            OnTimescaleChanged(previousTime, newTime);

        // Clearing on any positive scale means a saved value survives only while time stays at 0.
        if (newTime > 0)
        {
            savedTime = -1;
        }
    }

    /// <summary>
    /// Saves timescale to resume it later
    /// </summary>
    public void SaveCurrentTime()
    {
        savedTime = (int)Time.timeScale;
    }

    /// <summary>
    /// Restores saved timescale
    /// </summary>
    public void ResumeTime(bool allowZero = true)
    {
        // With allowZero, a saved 0 keeps time stopped; without it, or when nothing was saved, the
        // scale falls back to 1.
        if (allowZero && savedTime >= 0 || savedTime > 0)
        {
            ForceTimeScale(savedTime);
        }
        else
        {
            ForceTimeScale(1);
        }
        savedTime = -1;
    }

    #endregion

    #region Events

    public static Action<float, float> OnTimescaleChanged;

    #endregion
}
