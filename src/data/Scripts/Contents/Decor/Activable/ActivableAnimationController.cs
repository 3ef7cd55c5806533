/*
 * Plays activation clips for a decor object and fires UnityEvents set in the inspector when its
 * state changes. Start decides how the initial state is shown. The signal receivers SetActive,
 * SetInactive and ToggleActivation change the state, play the transition clip and invoke the
 * events outside edition mode.
 */
using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Inherited from BaseAnimationController
/// Manager of all the activable objects in game
/// Implement IActivable to be able to activate/deactivate
/// </summary>
[SerializeInEditor]
public class ActivableAnimationController : BaseAnimationController, IActivable
{
    [SerializeInEditor]
    private bool isActive = true;

    public DecorAsset SharedAsset;
    [SerializeField]
    private Events events;

    [Serializable]
    private class Events
    {
        public UnityEngine.Events.UnityEvent OnActivate;
        public UnityEngine.Events.UnityEvent OnDeactivate;
    }

    public void Start()
    {
        // In edition mode only the activate clip plays, with the state and events untouched. With
        // UseStaticAnimation, the resting clip for the current state plays without events.
        // Otherwise SetActive runs, so the transition clip plays and the matching event fires at
        // start.
        if (Execution.SceneMode == Execution.Mode.Edition)
        {
            this.Play(this.SharedAsset.ActivateAnimation, null, false, false);
        }
        else if (this.SharedAsset.UseStaticAnimation)
        {
            this.Play(this.isActive ? this.SharedAsset.ActiveAnimation : this.SharedAsset.InactiveAnimation, null, false, false);
        }
        else
        {
            this.SetActive(isActive);
        }
    }

    public bool IsActive
    {
        get
        {
            return this.isActive;
        }
    }

    [SignalReceiver(null, false)]
    public void SetActive()
    {
        Play(this.SharedAsset.ActivateAnimation, null, false, false);
        isActive = true;

        if (Execution.SceneMode != Execution.Mode.Edition)
            events.OnActivate.Invoke();
    }

    public override void SetActive(bool state)
    {
        if (state)
            SetActive();
        else
            SetInactive();
    }

    [SignalReceiver(null, false)]
    public void SetInactive()
    {
        Play(this.SharedAsset.DeactivateAnimation, null, false, false);
        isActive = false;

        if (Execution.SceneMode != Execution.Mode.Edition)
            events.OnDeactivate.Invoke();
    }

    [SignalReceiver(null, false)]
    public void ToggleActivation()
    {
        SetActive(!isActive);
    }
}
