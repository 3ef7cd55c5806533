/*
 * Counts signal-driven increments and decrements. It sends OnCountReached when the count first
 * reaches CountToReach and OnCountReachZero when it first returns to zero. The reachedCount and
 * reachedZero flags make each signal fire once per crossing. ClampCount keeps the count within
 * 0..CountToReach, and ResetCountOnReach restarts from zero after each reach.
 */
using System;
using UnityEngine;
using Framework.Events;

[SerializeInEditor("Counter", true, true)]
public class Counter : BaseComponent
{
    [HideInInspector]
    [SerializeInEditor]
    public SignalSender OnCountReached;
    [HideInInspector]
    [SerializeInEditor]
    public SignalSender OnCountReachZero;

    [SerializeInEditor("Count To Reach")]
    public float CountToReach;

    [SerializeInEditor("Reset Count On Reach")]
    public bool ResetCountOnReach;

    [SerializeInEditor("Clamp Count")]
    public bool ClampCount;

    /// <summary>
    /// This integer is compared with the float CountToReach, so a target of 2.5 is reached at 3.
    /// </summary>
    private int currentCount;
    private bool reachedCount;
    private bool reachedZero;

    [SignalReceiver]
    public void Increment()
    {
        if (ClampCount)
        {
            if (currentCount < CountToReach)
            {
                reachedZero = false;
                currentCount++;
                Count();
            }
        }
        else
        {
            reachedZero = false;
            currentCount++;
            Count();
        }
    }

    [SignalReceiver]
    public void Decrement()
    {
        if (ClampCount)
        {
            if (currentCount > 0)
            {
                reachedCount = false;
                currentCount--;
                Count();
            }
        }
        else
        {
            // Unclamped, the count can drop below zero once zero has been signaled, because Count
            // snaps it back to 0 only while reachedZero is false.
            currentCount--;
            Count();
        }

    }

    [SignalReceiver("Reset")]
    public void ResetCount()
    {
        currentCount = 0;
        reachedCount = false;
        reachedZero = false;
    }

    void Count()
    {
        // Example with CountToReach 3: increments up to 3 send OnCountReached once, and a fourth
        // sends nothing. Decrementing back to 0 clears reachedCount and sends OnCountReachZero. If
        // Send throws, reachedCount stays false, so the next count tries again.
        if (!reachedCount && currentCount >= CountToReach)
        {
            try
            {
                OnCountReached.Send();

                reachedCount = true;

                if (ResetCountOnReach)
                {
                    reachedCount = false;
                    currentCount = 0;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.StackTrace);
            }
        }
        else if (!reachedZero && currentCount <= 0)
        {
            reachedCount = false;
            reachedZero = true;
            currentCount = 0;

            OnCountReachZero.Send();
        }
    }
}
