/*
 * Delays a signal. Each Wait For Timer signal schedules its own delayed call of WaitingTime
 * seconds, in real or scaled time, and each call that finishes sends OnTimerComplete. Cancel Timer
 * kills every pending call without firing it, and destruction does the same.
 */
using System;
using UnityEngine;
using Framework.Events;
using System.Collections.Generic;
using DG.Tweening;

[SerializeInEditor("Timer", true, true)]
public class ExecutionTimer : BaseComponent
{
    [HideInInspector]
    [SerializeInEditor]
    public SignalSender OnTimerComplete;

    [SerializeInEditor]
    public float WaitingTime;
    [SerializeInEditor]
    public bool RealTime;

    /// <summary>
    /// Created on the first wait. CancelTimers does nothing while it is still null.
    /// </summary>
    List<Tween> waitTimer;
    bool destroyed;

    [SignalReceiver("Wait For Timer")]
    public void WaitForTimer()
    {
        if (waitTimer == null)
        {
            waitTimer = new List<Tween>();
        }

        // New waits are added, not swapped in: three signals one second apart with WaitingTime 5
        // send OnTimerComplete at 5, 6 and 7 seconds.
        waitTimer.Add(Timer.DelayedCall(WaitingTime, OnComplete, RealTime));
    }

    [SignalReceiver("Cancel Timer")]
    public void CancelTimers()
    {
        if (waitTimer != null)
        {
            for (int i = 0; i < waitTimer.Count; i++)
            {
                waitTimer[i].Kill(false);
            }
            waitTimer.Clear();
        }
    }

    void OnPause(bool paused)
    {
        for (int i = 0; i < waitTimer.Count; i++)
        {
            if (paused)
                (waitTimer[i] as Tween).Pause();
            else
                (waitTimer[i] as Tween).Play();
        }
    }

    public void OnComplete()
    {
        if (destroyed) return;

        try
        {
            OnTimerComplete.Send();
        }
        catch (Exception e)
        {
            Debug.LogException(e, this);
        }
    }

    public void OnDestroy()
    {
        // The flag is set before cancelling, so any completion that still runs sends nothing.
        destroyed = true;
        CancelTimers();
    }
}
