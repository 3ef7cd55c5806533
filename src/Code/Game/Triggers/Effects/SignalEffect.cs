/*
 * Turns trigger detections into signals sent through both a UnityEvent and a legacy SignalSender.
 * Each detected target goes through OnApplyOnGameObject, and OnEffectApplied then settles the
 * pass. OnNoDetection signals passes in which no target was applied. OnEachDetection signals every
 * target and sends an exit after an empty pass. OnNewDetection tracks which targets are new or
 * gone between passes and can collapse them into a single enter/exit pair. Activate offers the
 * same three behaviours from a plain on/off input, and either send can deactivate the trigger.
 */
using C5;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[SerializeInEditor(null, true, true, false)]
public class SignalEffect : TriggerEffect, INoAllocEffect
{
    public enum DetectionType
    {
        /// <summary>
        /// Signals every detected target on every pass.
        /// </summary>
        OnEachDetection,
        /// <summary>
        /// Signals a target only when it first appears, and signals an exit when it is gone.
        /// </summary>
        OnNewDetection,
        /// <summary>
        /// Signals when a pass applies to no target at all.
        /// </summary>
        OnNoDetection,
    }

    public DetectionType Type;

    [SerializeInEditor("Disable On Enter")]
    public bool DisableOnTrigger;
    [SerializeInEditor("Disable On Exit")]
    public bool DisableOnTriggerExit;

    private enum RequiredComparison
    {
        Equals,
        NotEquals,
        Greater,
        GreaterOrEquals,
        Less,
        LessOrEquals
    }

    [HideInInspector]
    [SerializeInEditor("Triggers When")]
    public bool CustomCondition;
    [HideInInspector]
    [SerializeInEditor("Are")]
    private RequiredComparison requiredComparison = RequiredComparison.GreaterOrEquals;
    [HideInInspector]
    [SerializeInEditor("Items Number")]
    public int ItemsRequired;

    /// <summary>
    /// With OnNewDetection, sends one detected signal for the first new target and one exit when
    /// all tracked targets are gone, instead of one per target.
    /// </summary>
    [HideInInspector]
    [SerializeInEditor("When Trigger State Changes")]
    public bool OnStateChangeOnly;

    /// <summary>
    /// Makes OnEachDetection also report exits per lost target by reusing the OnNewDetection
    /// bookkeeping.
    /// </summary>
    [HideInInspector]
    public bool KeepLostTrack;

    /// <summary>
    /// Targets seen and still tracked; FilterDetection drops those missing from currentlyDetected.
    /// </summary>
    private readonly HashedArrayList<GameObject> alreadyDetected = new HashedArrayList<GameObject>();
    private readonly HashedArrayList<GameObject> currentlyDetected = new HashedArrayList<GameObject>();
    private readonly List<GameObject> removed = new List<GameObject>();

    /// <summary>
    /// Targets applied in the current pass; zero at the end of a pass means nothing was detected.
    /// </summary>
    private int noDetectionCount;
    /// <summary>
    /// Set after the one detected signal sent in OnStateChangeOnly mode; cleared when the tracked
    /// set empties.
    /// </summary>
    private bool stateChanged;
    /// <summary>
    /// Last value passed to Activate, used for edge detection in OnNewDetection.
    /// </summary>
    private bool previousActiveState;

    public override bool CheckConditions(GameObject target)
    {
        if (CustomCondition)
        {
            switch (requiredComparison)
            {
                case RequiredComparison.Equals:
                    // Only the total detection count is compared, never the target itself: with
                    // GreaterOrEquals and ItemsRequired 3, two detected objects fail and three
                    // pass.
                    return Trigger.Detection.DetectedCount == ItemsRequired;
                case RequiredComparison.NotEquals:
                    return Trigger.Detection.DetectedCount != ItemsRequired;
                case RequiredComparison.Greater:
                    return Trigger.Detection.DetectedCount > ItemsRequired;
                case RequiredComparison.GreaterOrEquals:
                    return Trigger.Detection.DetectedCount >= ItemsRequired;
                case RequiredComparison.Less:
                    return Trigger.Detection.DetectedCount < ItemsRequired;
                case RequiredComparison.LessOrEquals:
                    return Trigger.Detection.DetectedCount <= ItemsRequired;
                default:
                    break;
            }
        }
        return true;
    }    

    protected override void OnCreate()
    {
        base.OnCreate();

        // Listeners still set on the legacy senders are reported as an error; they are still sent.
        if (OnDetected.Count > 0 || OnDetectedExit.Count > 0)
            Debug.LogError("Signal effect uses deprecated signals on "+ gameObject);
    }

    public override void OnApplyOnGameObject(GameObject target)
    {
        switch (Type)
        {
            case DetectionType.OnNoDetection:
                noDetectionCount++;
                break;
            case DetectionType.OnEachDetection:
                noDetectionCount++;

                SendOnDetected(target);

                if (KeepLostTrack)
                {
                    currentlyDetected.Add(target);
                    if (!alreadyDetected.Contains(target))
                        alreadyDetected.Add(target);
                }
                break;
            case DetectionType.OnNewDetection:
                // Every target is marked as present this pass, so FilterDetection can tell which
                // tracked targets vanished.
                currentlyDetected.Add(target);
                if (!alreadyDetected.Contains(target))
                {
                    alreadyDetected.Add(target);
                    if (OnStateChangeOnly)
                    {
                        if (!stateChanged)
                        {
                            SendOnDetected(target);
                            stateChanged = true;
                        }
                    }
                    else
                    {
                        SendOnDetected(target);
                    }
                }
                break;
            default:
                break;
        }
    }

    public override void ResetEffect()
    {
        previousActiveState = false;
        stateChanged = false;
        alreadyDetected.Clear();
        currentlyDetected.Clear();
    }

    public override void OnEffectApplied()
    {
        switch (Type)
        {
            case DetectionType.OnEachDetection:
                // KeepLostTrack turns OnStateChangeOnly off for good and then runs the
                // OnNewDetection exit logic, so each lost target gets its own exit.
                if (KeepLostTrack)
                {
                    OnStateChangeOnly = false;
                    goto case DetectionType.OnNewDetection;
                }

                // An exit is sent on every pass that detects nothing, not only on the first empty
                // pass.
                if (noDetectionCount == 0)
                    SendOnDetectedExit();

                noDetectionCount = 0;
                break;
            case DetectionType.OnNoDetection:
                if (noDetectionCount == 0)
                    SendOnDetected();

                noDetectionCount = 0;
                break;
            case DetectionType.OnNewDetection:
                FilterDetection();

                if (!OnStateChangeOnly)
                {
                    for (int i = 0; i < removed.Count; i++)
                    {
                        SendOnDetectedExit(removed[i]);
                    }
                }
                else
                {
                    // With OnStateChangeOnly, one exit, carrying the first removed target, is sent
                    // only once no target is tracked anymore, and the next new target can signal
                    // again.
                    if (alreadyDetected.Count <= 0)
                    {
                        stateChanged = false;

                        if (removed.Count > 0)
                            SendOnDetectedExit(removed[0]);
                    }
                }
                break;
            default:
                break;
        }
    }

    void FilterDetection()
    {
        removed.Clear();

        for (int i = 0; i < alreadyDetected.Count; i++)
        {
            var go = alreadyDetected[i];
            if (!currentlyDetected.Contains(go))
            {
                removed.Add(go);
                // Stepping i back after RemoveAt keeps the next element from being skipped: with
                // [A,B,C] and A gone, B shifts to index 0 and is checked next.
                alreadyDetected.RemoveAt(i);
                i--;
            }
        }

        currentlyDetected.Clear();
    }

    public void Activate(bool activated)
    {
        switch (Type)
        {
            case DetectionType.OnNoDetection:
                if (!activated)
                    SendOnDetected();
                break;
            case DetectionType.OnEachDetection:
                if (activated)
                    SendOnDetected();
                break;
            case DetectionType.OnNewDetection:
                // Signals only on edges: Activate(true), Activate(true), Activate(false) sends one
                // detected signal and then one exit.
                if (activated && !previousActiveState)
                    SendOnDetected();
                else if (!activated && previousActiveState)
                    SendOnDetectedExit();
                break;
            default:
                break;
        }

        previousActiveState = activated;
    }

    [HideInInspector]
    [SerializeInEditor(null)]
    public Framework.Events.SignalSender OnDetected;
    [HideInInspector]
    [SerializeInEditor(null)]
    public Framework.Events.SignalSender OnDetectedExit;

    [SerializeField]
    private Events events;

    [System.Serializable]
    private class Events
    {
        public GameObjectEvent OnDetected;
        public GameObjectEvent OnDetectedExit;
    }

    private void SendOnDetected(GameObject go = null)
    {
        events.OnDetected.Invoke(go);
        OnDetected.Send();

        // A send may deactivate the trigger, so further detections can stop after the first
        // signal.
        if (Trigger != null && Trigger.enabled && DisableOnTrigger)
            Trigger.SetInactive();
    }

    private void SendOnDetectedExit(GameObject go = null)
    {
        events.OnDetectedExit.Invoke(go);
        OnDetectedExit.Send();

        if (Trigger != null && Trigger.enabled && DisableOnTriggerExit)
            Trigger.SetInactive();
    }

    private class ResetSignalEffect : ResetTriggerEffect, IResetComponent<SignalEffect>
    {
        /// <summary>
        /// DisableOnTrigger is public, so its value at save time is kept and restored when the
        /// effect is despawned.
        /// </summary>
        private bool disableOnTrigger;

        public void Save(SignalEffect component)
        {
            base.Save(component);
            disableOnTrigger = component.DisableOnTrigger;
        }

        public void Reset(SignalEffect component)
        {
            base.Reset(component);

            component.alreadyDetected.Clear();
            component.currentlyDetected.Clear();
            component.removed.Clear();

            component.noDetectionCount = 0;
            component.stateChanged = false;
            component.previousActiveState = false;
            component.DisableOnTrigger = disableOnTrigger;
        }
    }

    void OnDespawned()
    {
        (this as BaseComponent).Reset<ResetSignalEffect, SignalEffect>(this);
    }

    public override IResetComponent<BaseComponent> Save()
    {
        var data = new ResetSignalEffect();
        (data as IResetComponent<SignalEffect>).Save(this);
        return data;
    }
}
