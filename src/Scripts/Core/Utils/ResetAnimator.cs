using UnityEngine;

[RequireComponent(typeof(tk2dSpriteAnimator))]
public class ResetAnimator : BaseComponent
{
    [SerializeField]
    private SpriteAnimator animator;

    /// <summary>
    /// Whether the gameobject needs to be disabled, after the end of the animation.
    /// </summary>
    [SerializeField]
    private bool disableOnComplete;

    /// <summary>
    /// Components that need to be disabled, after the end of the animation.
    /// </summary>
    [SerializeField]
    private Behaviour[] componentsToDisable;
    
    private AnimationEventHandler EventHandler;

    protected override void OnCreate()
    {
        // The lambdas read the EventHandler field when they run. By then the field has been
        // assigned.
        EventHandler = new AnimationEventHandler(animator,
            (spriteAnimator, clip, frameNum) =>
            {
                EventHandler.TriggerEventHandler(spriteAnimator, clip, frameNum);
            },
            (spriteAnimator, clip) =>
            {
                EventHandler.EndEventHandler(spriteAnimator, clip);
            });

        // Activate event handling and register Trigger type with handler methods
        EventHandler.Activate();

        // A "disable_components" frame trigger disables the listed components partway through the
        // clip.
        EventHandler.RegisterTriggerEvent("disable_components", DisableComponents);
        
        animator.Animator.AnimationCompleted += OnAnimationComplete;
    }

    private void OnAnimationComplete(tk2dSpriteAnimator tk2DSpriteAnimator, tk2dSpriteAnimationClip tk2DSpriteAnimationClip)
    {
        // Completion stops the animator, hides the renderer and disables the listed components.
        if (disableOnComplete)
        {
            animator.Stop();
            animator.Sprite.CachedRenderer.enabled = false;

            DisableComponents();
        }
    }

    private void OnEnable()
    {
        // Undoes what completion did: replays the clip, shows the renderer and re-enables the
        // components, so a re-enabled object starts fresh.
        animator.Animator.Play();
        animator.Sprite.CachedRenderer.enabled = true;

        for (var i = 0; i < componentsToDisable.Length; i++)
        {
            componentsToDisable[i].enabled = true;
        }
    }

    private void OnDisable()
    {
        // Stops the animator so it does not keep running while the object is disabled.
        animator.Stop();
    }

    private void DisableComponents()
    {
        for (var i = 0; i < componentsToDisable.Length; i++)
        {
            componentsToDisable[i].enabled = false;
        }
    }
}
