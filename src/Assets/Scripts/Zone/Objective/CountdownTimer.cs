/*
 * Starts and stops a countdown shown on the TimerHud singleton, and sends OnTimerComplete when it
 * runs out.
 */
using System;
using UnityEngine;
using Framework.Events;

[SerializeInEditor("Countdown Timer", true, true)]
public class CountdownTimer : BaseComponent
{
    [HideInInspector]
    [SerializeInEditor]
    public SignalSender OnTimerComplete;

    [SerializeInEditor]
    public float Countdown;

    /// <summary>
    /// Set in OnDestroy, so a countdown that ends after this component is gone sends nothing.
    /// </summary>
    bool destroyed;

    [SignalReceiver("Start Countdown")]
    public void StartCountdown()
    {
        ComponentSingleton<TimerHud>.Instance.StartCountdown(Countdown, OnComplete);
    }

    [SignalReceiver("Stop Countdown")]
    public void StopCountdown()
    {
        ComponentSingleton<TimerHud>.Instance.StopCountdown();
    }

    void OnComplete()
    {
        // An exception from a signal receiver is logged with this component as context instead of
        // propagating to the HUD that invoked the callback.
        try
        {
            if (destroyed)
                return;

            OnTimerComplete.Send();
        }
        catch (Exception e)
        {
            Debug.LogException(e, this);
        }
    }

    void OnDestroy()
    {
        if (ApplicationClosing || !CanExecute)
            return;

        destroyed = true;

        ComponentSingleton<TimerHud>.Instance.Hide(false);
    }
}
