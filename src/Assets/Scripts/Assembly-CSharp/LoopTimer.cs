/*
 * Fires signals each time a looping timer completes a cycle, alternating between even and odd tick
 * signals, and can stop after a set number of cycles. Start copies the serialized settings into
 * the timer and starts it if AutoStart is set. Update checks the timer each frame and sends the
 * signals. RestartTimer resets the remaining loop count before starting, so each run counts down
 * from TotalLoopCount.
 */
using System;
using Framework.Events;
using UnityEngine;

[SerializeInEditor(
    "Timer",
    true, true, false)]
public class LoopTimer : BaseComponent, IActivable
{
    public enum LoopMode
    {
        /// <summary>
        /// Repeat the loop X times (<see cref="TotalLoopCount" />)
        /// </summary>
        Temporary,

        /// <summary>
        /// Repeat the loop indefinitely.
        /// </summary>
        Forever,
    }

    [HideInInspector]
    [SerializeInEditor]
    public SignalSender OnEveryTick;

    [HideInInspector]
    [SerializeInEditor]
    public SignalSender OnEvenTick;

    [HideInInspector]
    [SerializeInEditor]
    public SignalSender OnOddTick;

    [HideInInspector]
    [SerializeInEditor]
    public SignalSender OnDepleted;

    [SerializeInEditor]
    public bool AutoStart = true;

    [SerializeInEditor]
    public float LoopDuration;

    [SerializeInEditor]
    public LoopMode Loop = LoopMode.Forever;

    [SerializeInEditor(
        "Total Loop Count")]
    public int TotalLoopCount = 1;

    private int currentLoop;
    private int loopCounter;

    [SerializeInEditor]
    public bool RealTime;

    private Timer loopTimer;

    /// <summary>
    /// Activation maps to the component's enabled flag, so while inactive Unity stops calling
    /// Update and no tick signals are sent.
    /// </summary>
    public bool IsActive
    {
        get { return enabled; }
        private set { enabled = value; }
    }

    public void Start()
    {
        // The timer is set to loop, so it keeps completing cycles until StopTimer is called.
        loopTimer.Loop = true;
        loopTimer.Unscaled = RealTime;
        loopTimer.Duration = LoopDuration;

        if (AutoStart)
        {
            StartTimer();
        }
    }

    public void SetActive()
    {
        SetActive(true);
    }

    public void SetActive(bool state)
    {
        IsActive = state;
    }

    public void SetInactive()
    {
        SetActive(false);
    }

    public void ToggleActivation()
    {
        SetActive(!IsActive);
    }

    [SignalReceiver]
    public void StartTimer()
    {
        if (!loopTimer.Started)
        {
            RestartTimer();
        }
    }

    [SignalReceiver]
    public void StopTimer()
    {
        if (loopTimer.Started)
        {
            loopTimer.Stop();
        }
    }

    [SignalReceiver]
    public void RestartTimer()
    {
        // With TotalLoopCount 3 in Temporary mode, the third completed cycle brings currentLoop to
        // 0, which stops the timer and sends OnDepleted.
        currentLoop = TotalLoopCount;
        loopTimer.Start();
    }

    public void Update()
    {
        try
        {
            if (loopTimer.IsComplete())
            {
                currentLoop--;
                OnEveryTick.Send();
                // loopCounter starts at 0, so the first tick is even. RestartTimer does not reset
                // it, so the parity carries over between runs.
                if (loopCounter % 2 == 0)
                {
                    OnEvenTick.Send();
                }
                else
                {
                    OnOddTick.Send();
                }

                loopCounter++;

                // The check only matches exactly 0. In Forever mode currentLoop keeps falling and
                // has no effect. A TotalLoopCount of 0 or less never reaches 0 here.
                if (Loop == LoopMode.Temporary && currentLoop == 0)
                {
                    StopTimer();
                    OnDepleted.Send();
                }
            }
        }
        catch (Exception e)
        {
            // Exceptions thrown while sending are logged with this component as context and do not
            // propagate out of Update.
            Debug.LogException(e, this);
        }
    }
}
