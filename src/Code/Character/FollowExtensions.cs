/*
 * Keeps one object locked to a target Transform by recording its position and rotation relative to
 * that target and reapplying them every frame. The offsets are captured when the component is
 * enabled, when Target is assigned and when a follow flag is turned on, so the follower's pose at
 * that moment is the one it keeps. Update or LateUpdate runs the per-frame step, depending on the
 * chosen mode. If the target goes missing or inactive, Target is cleared and the disabled event
 * fires once. The extension methods let any GameObject or Component start following with one call.
 */
using UnityEngine;

[DisallowMultipleComponent]
public sealed class Follower : BaseComponent
{
    [SerializeField] private bool followTranslation = true;
    /// <summary>
    /// When true, the offset is stored in the target's local space, so the follower also swings
    /// around with the target's rotation and scale. When false, the offset is a plain world-space
    /// difference.
    /// </summary>
    [SerializeField] private bool transformTranslation = true;
    [SerializeField] private Mode updateMode = Mode.LateUpdate;
    [SerializeField] private bool followRotation = true;

    [SerializeField] private Transform target;
    /// <summary>
    /// Snaps straight onto the target's position and ignores the stored offset. Rotation following
    /// is not affected.
    /// </summary>
    [SerializeField] private bool centerOnTarget = false;

    [SerializeField] private UnityEngine.Events.UnityEvent onTargetDisabled;
    
    public Transform Target {
        get => target;
        set {
            target = value;
            // Re-arms the disabled event so that a later loss of this target is reported again.
            // The offsets are then recaptured from the current poses.
            targetDisabledInvoked = false;
            UpdateTranslationOffset();
            UpdateRotationOffset();
        }
    }

    public Mode UpdateMode {
        get => updateMode;
        set => updateMode = value;
    }

    public bool FollowTranslation {
        get => followTranslation;
        set {
            followTranslation = value;
            // While translation following is off, the offset is not refreshed, so turning it back
            // on recaptures the offset from where the follower stands now.
            UpdateTranslationOffset();
        }
    }

    public bool TransformTranslation {
        get => transformTranslation;
        set {
            transformTranslation = value;
            UpdateTranslationOffset();
        }
    }

    public bool FollowRotation {
        get => followRotation;
        set {
            followRotation = value;
            UpdateRotationOffset();
        }
    }

    private Vector3 translationOffset;
    private Quaternion rotationOffset;
    /// <summary>
    /// Set once the disabled event has fired, so that UpdatePosition does not invoke it every frame
    /// while the target stays gone.
    /// </summary>
    private bool targetDisabledInvoked;

    private void OnEnable()
    {
        UpdateTranslationOffset();
        UpdateRotationOffset();
    }

    private void Update()
    {
        if (updateMode == Mode.Update)
        {
            UpdatePosition();
        }
    }

    private void LateUpdate()
    {
        if (updateMode == Mode.LateUpdate)
        {
            UpdatePosition();
        }
    }

    private void UpdatePosition()
    {
        // Destroyed Unity objects compare equal to null, so this check covers destroyed targets as
        // well as deactivated ones.
        if (Target == null || !Target.gameObject.activeInHierarchy)
        {
            if (!targetDisabledInvoked)
            {
                // Clearing Target through the property resets targetDisabledInvoked to false, so
                // the flag must be set after this line. For the same reason, assigning null to
                // Target by hand re-arms the flag, and the event still fires on the next update.
                Target = null;
                targetDisabledInvoked = true;
                if (onTargetDisabled != null)
                {
                    onTargetDisabled.Invoke();
                }
            }
            return;
        }

        if (FollowTranslation)
        {
            if (centerOnTarget)
            {
                transform.position = Target.position;
            }
            else
            {
                transform.position = transformTranslation ? Target.TransformPoint(translationOffset) : Target.position + translationOffset;
            }
        }

        if (FollowRotation)
        {
            // rotationOffset is inverse(follower at capture) * target at capture, so this expands
            // to current target * inverse(target at capture) * follower at capture. In effect, the
            // target's rotation change since capture is applied on top of the follower's original
            // rotation, and an unturned target leaves the follower as it was.
            transform.rotation = Target.rotation * Quaternion.Inverse(rotationOffset);
        }
    }

    public void UpdateTranslationOffset()
    {
        if (!FollowTranslation || Target == null)
        {
            return;
        }

        // With transformTranslation, the first term is the target's own origin in its local space,
        // which leaves the follower's position in target-local coordinates. Otherwise the offset
        // is follower minus target in world space. Example: a target at (0,0,0) and a follower at
        // (2,0,0) give (2,0,0). If the target then moves to (5,1,0), the follower is placed at
        // (7,1,0).
        translationOffset = transformTranslation ?
            -(Target.InverseTransformPoint(Target.position) - Target.InverseTransformPoint(transform.position)) :
            -(Target.position - transform.position);
    }

    public void UpdateRotationOffset()
    {
        if (!FollowRotation || Target == null)
        {
            return;
        }

        rotationOffset = Quaternion.Inverse(transform.rotation) * Target.rotation;
    }

    public enum Mode
    {
        Update,
        LateUpdate
    }
}

public static class FollowExtension
{
    /// <summary>
    /// Creates (if needed) a Follower component and sets up target
    /// </summary>
    /// <returns>The Follower.</returns>
    /// <param name="go">Go.</param>
    /// <param name="target">Target.</param>
    public static Follower Follow(this GameObject go, Transform target) {
        // GetComponentSafe supplies the Follower. Assigning Target then captures the offsets from
        // both objects' current poses, so the object should already sit where it must stay
        // relative to the target.
        var follower = go.GetComponentSafe<Follower>();
        follower.Target = target;
        return follower;
    }

    /// <summary>
    /// Creates (if needed) a Follower component and sets up target
    /// </summary>
    /// <returns>The Follower.</returns>
    /// <param name="go">Go.</param>
    /// <param name="target">Target.</param>
    public static Follower Follow(this GameObject go, GameObject target) {
        // The target GameObject must not be null, because its transform is read first.
        return go.Follow(target.transform);
    }

    /// <summary>
    /// Makes a Unity Transform follow another Transform
    /// </summary>
    /// <returns>The Follower.</returns>
    /// <param name="comp">Comp.</param>
    /// <param name="target">Target.</param>
    public static Follower Follow(this Component comp, Transform target)
    {
        // Both Component overloads route to the GameObject overload, so the Follower sits on the
        // component's GameObject and moves that whole object.
        return comp.gameObject.Follow(target);
    }

    /// <summary>
    /// Makes a Unity Transform follow another Transform
    /// </summary>
    /// <returns>The Follower.</returns>
    /// <param name="comp">Comp.</param>
    /// <param name="target">Target.</param>
    public static Follower Follow(this Component comp, GameObject target)
    {
        return comp.gameObject.Follow(target.transform);
    }
}
