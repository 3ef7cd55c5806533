/*
 * Wraps a serialized SpriteAnimator so that callers and subclasses can play, stop, query, tint and
 * look up animations, with every helper using an optional alternate animator instead of the
 * component's own when one is passed. On awake it builds an AnimationEventHandler around the
 * animator with two callbacks: frame triggers go to the handler's TriggerEventHandler, and a clip
 * end (only while the animator is enabled) first lifts the animation lock and then calls
 * EndEventHandler. Initialize, run after awake, hands that handler to the animator as its default
 * events, and OnEnable reactivates the handler. Play and ForcePlay switch the component and the
 * animator's object on first unless asked not to.
 */
using System;
using UnityEngine;

public abstract class BaseAnimationController : BaseComponent
{
    public SpriteAnimator Animator => this.animator;

    public AnimationEventHandler EventHandler { get; private set; }

    /// <summary>
    /// Setting the default also makes it the animator's current library, but the getter returns the
    /// stored default, so the two differ once AnimationLibrary is set directly.
    /// </summary>
    public tk2dSpriteAnimation DefaultAnimationLibrary
    {
        get
        {
            return this.defaultAnimationLibrary;
        }
        set
        {
            this.AnimationLibrary = (this.defaultAnimationLibrary = value);
        }
    }

    /// <summary>
    /// No state of its own: reads and writes the animator's Library and leaves the stored default
    /// untouched.
    /// </summary>
    public tk2dSpriteAnimation AnimationLibrary
    {
        get
        {
            return this.Animator.Library;
        }
        set
        {
            this.Animator.Library = value;
        }
    }

    protected override void OnAwake()
    {
        base.OnAwake();
        // Both callbacks read EventHandler when they fire, so they depend on the property having
        // been assigned by then.
        this.EventHandler = new AnimationEventHandler(this.Animator, delegate (tk2dSpriteAnimator spriteAnimator, tk2dSpriteAnimationClip clip, int frameNum)
        {
            this.EventHandler.TriggerEventHandler(spriteAnimator, clip, frameNum);
        }, delegate (tk2dSpriteAnimator spriteAnimator, tk2dSpriteAnimationClip clip)
        {
            // A clip end reported while the animator is disabled is ignored: the lock stays and no
            // end handlers run.
            if (this.Animator.enabled)
            {
                // The lock is cleared on this component's own animator, not on the spriteAnimator
                // that reported the end, and before the end handlers run, so a handler that starts
                // another clip does so after the lock is lifted.
                this.CancelPreventOtherAnimation(null);
                this.EventHandler.EndEventHandler(spriteAnimator, clip);
            }
        });
    }

    /// <summary>
    /// Toggles both this component and the animator's GameObject; if the animator sits on this same
    /// object, deactivating it also disables this component.
    /// </summary>
    public virtual void SetActive(bool state)
    {
        base.enabled = state;
        this.Animator.gameObject.SetActive(state);
    }

    protected virtual void OnEnable()
    {
        // The null check covers an enable that arrives before OnAwake has built the handler.
        if (base.CanExecute && this.EventHandler != null)
        {
            this.EventHandler.Activate();
        }
    }

    public virtual void Initialize()
    {
        // Subclass overrides call this after their own CanExecute check; when CanExecute is false
        // the animator gets no default events.
        if (!base.CanExecute)
        {
            return;
        }
        this.Animator.SetDefaultEvents(this.EventHandler);
    }

    /// <summary>
    /// Pattern shared by the helpers below: a non-null altAnimator is used, otherwise the
    /// serialized animator.
    /// </summary>
    protected void PreventOtherAnimations(SpriteAnimator altAnimator = null)
    {
        ((altAnimator == null) ? this.Animator : altAnimator).PreventOtherAnimations();
    }

    public virtual void EnableAnimationEvents(bool state)
    {
        this.EventHandler.Enabled = state;
    }

    public virtual void Stop(SpriteAnimator altAnimator = null)
    {
        ((altAnimator == null) ? this.Animator : altAnimator).Stop();
    }

    public bool IsPlaying(string animName, SpriteAnimator altAnimator = null)
    {
        return ((altAnimator == null) ? this.Animator : altAnimator).IsPlaying(animName);
    }

    public bool IsPlaying(tk2dSpriteAnimationClip clip, SpriteAnimator altAnimator = null)
    {
        return ((altAnimator == null) ? this.Animator : altAnimator).IsPlaying(clip);
    }

    public void Play(AnimationSettings animSettings, SpriteAnimator altAnimator = null, bool startRandom = false, bool activateRenderer = true)
    {
        // ActivateRenderer always acts on this component and its own animator, so with the default
        // true the main animator's object is switched on even when an altAnimator plays the clip.
        this.ActivateRenderer(activateRenderer);
        ((altAnimator == null) ? this.Animator : altAnimator).Play(animSettings, startRandom);
    }

    public void Play(string animName, SpriteAnimator altAnimator = null, bool startRandom = false, bool activateRenderer = true)
    {
        this.ActivateRenderer(activateRenderer);
        ((altAnimator == null) ? this.Animator : altAnimator).Play(animName, startRandom);
    }

    public void Play(tk2dSpriteAnimationClip clip, SpriteAnimator altAnimator = null, bool startRandom = false, bool activateRenderer = true)
    {
        this.ActivateRenderer(activateRenderer);
        ((altAnimator == null) ? this.Animator : altAnimator).Play(clip, startRandom);
    }

    /// <summary>
    /// Same activation rule as Play; blockOtherAnimations and startRandom go straight to the
    /// animator.
    /// </summary>
    public void ForcePlay(AnimationSettings animSettings, SpriteAnimator altAnimator = null, bool blockOtherAnimations = false, bool startRandom = false, bool activateRenderer = true)
    {
        this.ActivateRenderer(activateRenderer);
        ((altAnimator == null) ? this.Animator : altAnimator).ForcePlay(animSettings, blockOtherAnimations, startRandom);
    }

    public void ForcePlay(string animName, SpriteAnimator altAnimator = null, bool blockOtherAnimations = false, bool startRandom = false, bool activateRenderer = true)
    {
        this.ActivateRenderer(activateRenderer);
        ((altAnimator == null) ? this.Animator : altAnimator).ForcePlay(animName, blockOtherAnimations, startRandom);
    }

    public void ForcePlay(tk2dSpriteAnimationClip clip, SpriteAnimator altAnimator = null, bool blockOtherAnimations = false, bool startRandom = false, bool activateRenderer = true)
    {
        this.ActivateRenderer(activateRenderer);
        ((altAnimator == null) ? this.Animator : altAnimator).ForcePlay(clip, blockOtherAnimations, startRandom);
    }

    private void ActivateRenderer(bool activate)
    {
        // With false nothing changes; this method never deactivates anything.
        if (activate)
        {
            this.SetActive(true);
        }
    }

    /// <summary>
    /// Only the main animator's renderer is used; there is no altAnimator variant.
    /// </summary>
    public virtual string SortingLayer
    {
        get
        {
            return this.Animator.Renderer.sortingLayerName;
        }
        set
        {
            this.Animator.Renderer.sortingLayerName = value;
        }
    }

    public void SetSpriteColor(Color newColor, float duration = 0f, SpriteAnimator altAnimator = null, bool timeIndependant = false)
    {
        ((altAnimator == null) ? this.animator : altAnimator).SetSpriteColor(newColor, duration, timeIndependant);
    }

    public void SetShader(Shader shader, SpriteAnimator altAnimator = null)
    {
        ((altAnimator == null) ? this.animator : altAnimator).SetShader(shader);
    }

    public Material GetMaterial(SpriteAnimator altAnimator = null)
    {
        return ((altAnimator == null) ? this.animator : altAnimator).GetMaterial();
    }

    public void CancelPreventOtherAnimation(SpriteAnimator altAnimator = null)
    {
        ((altAnimator == null) ? this.animator : altAnimator).CancelPreventOtherAnimation();
    }

    public bool AnimationExists(string animName, SpriteAnimator altAnimator = null)
    {
        return ((altAnimator == null) ? this.animator : altAnimator).AnimationExists(animName);
    }

    public tk2dSpriteAnimationClip GetAnimationClip(AnimationSettings animSettings, SpriteAnimator altAnimator = null)
    {
        return ((altAnimator == null) ? this.animator : altAnimator).GetAnimationClip(animSettings);
    }

    public tk2dSpriteAnimationClip GetAnimationClip(string animNames, SpriteAnimator altAnimator = null)
    {
        return ((altAnimator == null) ? this.animator : altAnimator).GetAnimationClip(animNames);
    }

    public string GetRandomAnimationName(string[] animNames, SpriteAnimator altAnimator = null)
    {
        return ((altAnimator == null) ? this.animator : altAnimator).GetRandomAnimationName(animNames);
    }

    public tk2dSpriteAnimationClip GetRandomAnimationClip(string[] animNames, SpriteAnimator altAnimator = null)
    {
        return ((altAnimator == null) ? this.animator : altAnimator).GetRandomAnimationClip(animNames);
    }

    public tk2dSpriteAnimationClip GetRandomAnimationClip(AnimationSettings animSettings, SpriteAnimator altAnimator = null)
    {
        return ((altAnimator == null) ? this.animator : altAnimator).GetRandomAnimationClip(animSettings);
    }

    /// <summary>
    /// The out index reports which entry was picked, so the caller can pass it to
    /// GetAnimationNameAt or GetAnimationClipAt to select the matching entry.
    /// </summary>
    public string GetRandomAnimationName(string[] animNames, out int index, SpriteAnimator altAnimator = null)
    {
        return ((altAnimator == null) ? this.animator : altAnimator).GetRandomAnimationName(animNames, out index);
    }

    public tk2dSpriteAnimationClip GetRandomAnimationClip(string[] animNames, out int index, SpriteAnimator altAnimator = null)
    {
        return ((altAnimator == null) ? this.animator : altAnimator).GetRandomAnimationClip(animNames, out index);
    }

    public tk2dSpriteAnimationClip GetRandomAnimationClip(AnimationSettings animSettings, out int index, SpriteAnimator altAnimator = null)
    {
        return ((altAnimator == null) ? this.animator : altAnimator).GetRandomAnimationClip(animSettings, out index);
    }

    public string GetAnimationNameAt(string[] animNames, int index, SpriteAnimator altAnimator = null)
    {
        return ((altAnimator == null) ? this.animator : altAnimator).GetAnimationNameAt(animNames, index);
    }

    public tk2dSpriteAnimationClip GetAnimationClipAt(string[] animNames, int index, SpriteAnimator altAnimator = null)
    {
        return ((altAnimator == null) ? this.animator : altAnimator).GetAnimationClipAt(animNames, index);
    }

    public tk2dSpriteAnimationClip GetAnimationClipAt(AnimationSettings animSettings, int index, SpriteAnimator altAnimator = null)
    {
        return ((altAnimator == null) ? this.animator : altAnimator).GetAnimationClipAt(animSettings, index);
    }

    /// <summary>
    /// Set in the inspector; Animator and every helper depend on it being non-null.
    /// </summary>
    [SerializeField]
    private SpriteAnimator animator;

    /// <summary>
    /// Not serialized, so it is empty until assigned at runtime through DefaultAnimationLibrary.
    /// </summary>
    [NonSerialized]
    private tk2dSpriteAnimation defaultAnimationLibrary;
}
