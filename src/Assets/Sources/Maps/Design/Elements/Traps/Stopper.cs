/*
 * Temporary blocker that holds a kinematic body in place while active and breaks once its detector
 * counts more opponents than allowed. Initialize configures it and registers a single break
 * callback, and SetActive switches between Idle and Blocking. While the component is enabled,
 * Update checks the count every frame; Break fires OnBreak and then deactivates. All of this does
 * nothing when blocking is off.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class Stopper : BaseComponent
{
    [Serializable]
    class Events
    {
        public UnityEvent OnBreak;
    }

    enum State
    {
        Idle,
        Blocking,
        Broken,
    }

    [SerializeField]
    TriggerDetection detector;
    [SerializeField]
    new Rigidbody2D rigidbody;
    [SerializeField]
    [ReadOnly]
    private State currentState;
    [SerializeField]
    private int MaxOpponents;
    [SerializeField]
    private Events events;

    bool blockOpponents = false;

    public void Initialize(bool block, int maxOpponents, UnityAction onBreakCallback)
    {
        // Forced to true so the SetActive(false) below always deactivates, even when block is
        // false; the real value is set last.
        blockOpponents = true;
        SetActive(false);
        
        events.OnBreak.RemoveAllListeners();
        events.OnBreak.AddListener(onBreakCallback);
        MaxOpponents = maxOpponents;
        blockOpponents = block;
    }

    public void Update()
    {
        // Example: with MaxOpponents at 2, the third detected opponent breaks the stopper.
        if (blockOpponents && currentState == State.Blocking && detector.DetectedCount > MaxOpponents)
        {
            Break();
        }
    }

    public void SetActive(bool state)
    {
        if (blockOpponents)
        {
            currentState = state ? State.Blocking : State.Idle;
            detector.gameObject.SetActive(state);
            rigidbody.isKinematic = state;
            // Disabling the component also stops the break check in Update.
            enabled = state;
        }
    }

    public void Break()
    {
        if (blockOpponents && currentState == State.Blocking)
        {
            // Broken lasts only while OnBreak runs; SetActive(false) then sets the state back to
            // Idle.
            currentState = State.Broken;
            events.OnBreak.Invoke();
            SetActive(false);
        }
    }

    private void OnDespawned()
    {
        this.Reset<ResetStopper, Stopper>(this);
    }

    public override IResetComponent<BaseComponent> Save()
    {
        var reset = new ResetStopper();
        reset.Save(this);
        return reset;
    }

    protected class ResetStopper : ResetBaseComponent, IResetComponent<Stopper>
    {
        public void Save(Stopper component)
        {
            base.Save(component);
        }

        public void Reset(Stopper component)
        {
            base.Reset(component);
            // Drops the listener added by Initialize so a reused stopper calls no old callback.
            component.events.OnBreak.RemoveAllListeners();
            component.SetActive(false);
        }
    }
}
