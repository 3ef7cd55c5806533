/*
 * Extends the generic prop animation controller for breakable props, taking clip names from
 * SharedAsset. A second SpriteAnimator plays overlay clips named after the current clip plus
 * "_effect", started by an "effect" trigger event on the main animator. After the hit clip ends,
 * the prop returns to its active clip. SharedAsset must be assigned before Initialize, which
 * registers an event on its HitAnimation.
 */
using UnityEngine;

public class BreakablePropAnimationController : PropAnimationController<BreakableProp>
{
    [SerializeField] SpriteAnimator effectAnimator;

    public SpriteAnimator EffectAnimator { get { return effectAnimator; } }

    public AnimationEventHandler EffectEventHandler { get; private set;}

    public BreakablePropAsset SharedAsset { get; set; }

    public override void Initialize()
    {
        base.Initialize();

        if (!CanExecute) return;

        // The effect animator gets its own event handler, built in OnAwake, so its events do not
        // mix with the main animator's events.
        EffectAnimator.SetDefaultEvents(EffectEventHandler);
        EffectEventHandler.Activate();

        EffectAnimator.Library = AnimationLibrary;
        // The overlay shares the main animation library and starts with its renderer hidden.
        EffectAnimator.Renderer.enabled = false;

        EventHandler.RegisterEndEvent(SharedAsset.HitAnimation, PlayActive, false);
        EventHandler.RegisterTriggerEvent("effect", PlayEffect, true);
    }

    void PlayEffect()
    {
        // Derives the overlay clip from the main clip: while "break" plays, "break_effect" is
        // forced on the effect animator.
        ForcePlay(Animator.CurrentClip.name + "_effect", EffectAnimator, false, false, true);
    }

    protected override void OnAwake()
    {
        base.OnAwake();
        // Frame events are forwarded to the handler. On clip end, the lock from ForcePlay on the
        // effect animator is released before the end event is dispatched.
        EffectEventHandler = new AnimationEventHandler(EffectAnimator,
            (spriteAnimator, clip, frameNum) =>
            {
                EffectEventHandler.TriggerEventHandler(spriteAnimator, clip, frameNum);
            }
            ,
            (spriteAnimator, clip) =>
            {
                CancelPreventOtherAnimation(EffectAnimator);
                EffectEventHandler.EndEventHandler(spriteAnimator, clip);
            });
    }

    /// <summary>
    /// Reruns the active or inactive choice made in Start.
    /// </summary>
    void OnPaint()
    {
        Start();
    }

    void Start()
    {
        if (Behaviour.IsActive) PlayActive();
        else PlayInactive();
    }

    public void PlayActive ()
    {
        Play(SharedAsset.ActiveAnimation);
    }

    public void PlayInactive()
    {
        Play(SharedAsset.InactiveAnimation);
    }

    public void PlayDestroy()
    {
        // Forced so the break clip interrupts whatever is playing.
        ForcePlay(SharedAsset.BrokenAnimation, null, false, false, true);
    }

    public void PlayDamage ()
    {
        ForcePlay(SharedAsset.HitAnimation, null, false, false, true);
    }
}
