using UnityEngine;

/// <summary>
/// SentryGun animation controller.
/// </summary>
public class SentryGunAnimationController : PropAnimationController<SentryGunBehaviour>
{
    /// <summary>
    /// Throw point transform.
    /// </summary>
    [SerializeField]
    private Transform throwPoint;

    /// <summary>
    /// Animation effect.
    /// </summary>
    [SerializeField]
    private SpriteAnimator effectAnimator;

    /// <summary>
    /// Reverses the activate clip.
    /// </summary>
    /// <value>The reverse clip.</value>
    private tk2dSpriteAnimationClip reverseActivate;

    /// <summary>
    /// Reverses the deactivate clip.
    /// </summary>
    /// <value>The reverse clip.</value>
    private tk2dSpriteAnimationClip reverseDeactivate;

    /// <summary>
    /// Initialize this component.
    /// </summary>
    public override void Initialize()
    {
        // The base initialization runs even when CanExecute is false. The events and reversed
        // clips below are set up only when it is true.
        base.Initialize();

        if (!CanExecute) return;
        // Both the start and the end of any clip reset the effect animator and the library.
        Animator.Animator.AnimationCompleted += AnimationChanged;
        Animator.Animator.AnimationPlayed += AnimationChanged;

        effectAnimator.Library = AnimationLibrary;
        EventHandler.RegisterTriggerEvent("weapon_fire", Behaviour.OnAttackHit);
        EventHandler.RegisterTriggerEvent("weapon_fire", Behaviour.OnAttackHit);
        EventHandler.RegisterTriggerEvent("weapon_stop_attack", Behaviour.OnAttackStop);
        // The throw starts at throwPoint, heads along this object's forward vector, and passes the
        // event's integer value.
        EventHandler.RegisterTriggerEvent("throw", () =>
        {
            Behaviour.PhysicObjectThrower.Throw(
                Behaviour.Collider,
                null,
                null,
                throwPoint.position,
                transform.forward,
                EventHandler.EventInt);
        });

        EventHandler.RegisterEndEvent(Behaviour.SentryGunAsset.HitAnimation, Behaviour.OnDamageEnds);
        EventHandler.RegisterEndEvent(Behaviour.SentryGunAsset.Turn, () => { Behaviour.SetActiveState(true); });
        EventHandler.RegisterEndEvent(Behaviour.SentryGunAsset.ActivateAnimation, () => { Behaviour.SetActiveState(true); });
        EventHandler.RegisterEndEvent(Behaviour.SentryGunAsset.DeactivateAnimation, () => { Behaviour.SetActiveState(false); });

        // The reversed clips are built once and used to undo a transition that is interrupted
        // halfway.
        reverseActivate = Animator.GetAnimationClip(Behaviour.SentryGunAsset.ActivateAnimation).Reverse();
        reverseDeactivate = Animator.GetAnimationClip(Behaviour.SentryGunAsset.DeactivateAnimation).Reverse();

        // Reaching the end of reversed activate leaves the gun inactive; reversed deactivate
        // leaves it active.
        EventHandler.RegisterEndEvent(reverseActivate, () => { Behaviour.SetActiveState(false); });
        EventHandler.RegisterEndEvent(reverseDeactivate, () => { Behaviour.SetActiveState(true); });
        EventHandler.RegisterTriggerEvent("effect", PlayEffect, true);
    }

    /// <summary>
    /// Raises the animation changed event.
    /// </summary>
    /// <param name="arg1">Arg1.</param>
    /// <param name="arg2">Arg2.</param>
    private void AnimationChanged(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2)
    {
        // A disabled controller ignores clip changes and leaves the effect and library as they
        // are.
        if (!enabled) return;

        effectAnimator.Stop();
        effectAnimator.Renderer.enabled = false;
        // Every clip change returns both animators to the default library.
        effectAnimator.Library = AnimationLibrary = DefaultAnimationLibrary;
    }

    /// <summary>
    /// Plaies the effect.
    /// </summary>
    private void PlayEffect()
    {
        // The effect clip is named after the current clip, e.g. "fire" plays "fire_effect".
        effectAnimator.ForcePlay(Animator.CurrentClip.name + "_effect");
        effectAnimator.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Plaies the fire.
    /// </summary>
    public void PlayFire()
    {
        Animator.Play(Behaviour.SentryGunAsset.FireAnimation);
    }

    /// <summary>
    /// Plaies the active idle.
    /// </summary>
    public void PlayActiveIdle()
    {
        Animator.Play(Behaviour.SentryGunAsset.ActiveAnimation);
    }

    /// <summary>
    /// Idles the inactive.
    /// </summary>
    public void InactiveIdle()
    {
        Animator.Play(Behaviour.SentryGunAsset.InactiveAnimation);
    }

    /// <summary>
    /// Play the activate animation.
    /// </summary>
    public void PlayActivate(bool deactivating)
    {
        if (deactivating)
        {
            // The reversed clip starts at the mirrored frame: frames.Length - CurrentFrame, e.g. 8
            // frames at frame 3 starts at 5. The undo begins near the reached pose instead of from
            // the end.
            Animator.ForcePlayFromFrame(reverseDeactivate, reverseDeactivate.frames.Length - Animator.CurrentFrame);
        }
        else
        {
            Animator.Play(Behaviour.SentryGunAsset.ActivateAnimation);
        }
    }

    /// <summary>
    /// Play the deactivate animation.
    /// </summary>
    public void PlayDeactivate(bool activating)
    {
        if (activating)
        {
            Animator.ForcePlayFromFrame(reverseActivate, reverseActivate.frames.Length - Animator.CurrentFrame);
        }
        else
        {
            Animator.Play(Behaviour.SentryGunAsset.DeactivateAnimation);
        }
    }

    /// <summary>
    /// Plaies the hit.
    /// </summary>
    public void PlayHit()
    {
        Animator.Play(Behaviour.SentryGunAsset.HitAnimation);
    }

    /// <summary>
    /// Plaies the break animation.
    /// </summary>
    public void PlayBreak()
    {
        Animator.Play(Behaviour.SentryGunAsset.BreakAnimation);
    }

    /// <summary>
    /// Plaies the turn.
    /// </summary>
    public void PlayTurn()
    {
        Animator.Play(Behaviour.SentryGunAsset.Turn);
    }
}
