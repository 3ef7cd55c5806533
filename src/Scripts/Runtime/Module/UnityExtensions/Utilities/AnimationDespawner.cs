/*
 * Returns an object to the pool when a sprite animation clip ends. At Awake it picks the named
 * clip, or the animator's default clip when the name is empty, and registers Despawn as that
 * clip's end event. Despawn sends target, or this object when target is unset, to GamePoolManager.
 */
using UnityEngine;

public sealed class AnimationDespawner : BaseComponent {
    [SerializeField]
    private SpriteAnimator animator;

    [SerializeField]
    private string animation;

    [SerializeField]
    private Transform target;

    private AnimationEventHandler eventHandler;

    protected override void OnAwake() {
        if (target == null) {
            target = transform;
        }

        var clip = animation.IsNullOrEmpty() ? animator.Animator.DefaultClip : animator.GetAnimationClip(animation);

        eventHandler = new AnimationEventHandler(
            animator,
            (spriteAnimator, tk2DSpriteAnimationClip, frameNum) => {
                eventHandler.TriggerEventHandler(spriteAnimator, tk2DSpriteAnimationClip, frameNum);
            },
            (spriteAnimator, tk2DSpriteAnimationClip) => {
                eventHandler.EndEventHandler(spriteAnimator, tk2DSpriteAnimationClip);
            }
        );

        eventHandler.Activate();
        eventHandler.RegisterEndEvent(clip, Despawn, false);
    }

    private void Despawn() {
        GamePoolManager.Instance.Despawn(target);
    }
}
