/*
 * Decides whether a character may jump, and draws the arc of that jump. CanUse checks differently
 * for each behaviour type. A climber must not already be jumping, must be grounded, stepping or
 * climbing, and must have nothing on blockingLayers overhead. A tank must not be decelerating, and
 * every other behaviour passes. ShowPreview takes a start velocity mirrored to the mover's facing
 * and passes it to ShowJumpPreview, which reuses or spawns a pooled ProjectilePreview, fills in
 * its equation and icon indices, and draws it. HidePreview hides the preview and drops the
 * reference.
 */
using DG.Tweening;
using UnityEngine;

public class JumpMutation : CharacterMutation
{
    [Group("Jump")]
    public Vector2 StartVelocity;

    [Group("Jump")]
    public Transform JumpPreviewPrefab;

    [Group("Jump")]
    public LayerMask CollideWithLayer;

    [BitMask(typeof(Tag))]
    [Group("Jump")]
    public Tag CollideWithTags;

    [Group("Jump")]
    public LayerMask blockingLayers;

    public ProjectilePreview ProjectilePreview { get; private set; }

    public override bool CanUse(CharacterBehaviour behaviour)
    {
        bool canUse = true;
        if (behaviour is ClimberBehaviour)
        {
            canUse = behaviour.Mover.State != MoveableState.Jumping &&
                        (behaviour.Mover.IsGrounded || 
                        behaviour.Mover.State == MoveableState.Stepping ||
                        behaviour.Mover.State == MoveableState.StartClimbing ||
                        behaviour.Mover.State == MoveableState.Climbing);
            if (canUse)
            {
                // Half the capsule width, so the cast circle is as wide as the character.
                float radius = behaviour.Capsule.size.x * 0.5f;
                // Sweeps that circle one unit upward; a hit on blockingLayers means there is no
                // headroom, so the jump is refused.
                canUse = Physics2D.CircleCastNonAlloc(behaviour.Capsule.GetPosition(), radius, Vector2.up, DetectionHelper.CastCheck, 1f, blockingLayers) <= 0;
            }
        }
        else
        {
            TankBehaviour component = behaviour as TankBehaviour;
            if (component != null)
            {
                canUse = !component.Decelerating;
            }
        }
        return canUse;
    }

    public override void ShowPreview(Character character)
    {
        // No preview is drawn while the character is transformed to Overlord.
        if ((character != null) && !character.Components.Mutation.IsTransformedTo(MutationType.Overlord))
        {
            var startVelocity = GetStartVelocity(character.Components.Mover);
            ShowJumpPreview(character, startVelocity);
        }
    }

    public override void HidePreview()
    {
        if (this.ProjectilePreview != null)
        {
            this.ProjectilePreview.Hide();
            // Clearing the reference makes the next ShowJumpPreview spawn a new preview.
            this.ProjectilePreview = null;
        }
    }

    private Vector2 GetStartVelocity(Moveable moveable)
    {
        var isClimbing = moveable.State == MoveableState.Climbing || moveable.State == MoveableState.StartClimbing;
        // The unflipped velocity is used when facing forward and not climbing, or facing back
        // while climbing; any other combination negates x. For example, StartVelocity (3, 5) while
        // facing forward during a climb gives (-3, 5).
        if ((moveable.Orientation == Vector3.forward) && !isClimbing)
        {
            return StartVelocity;
        }
        if ((moveable.Orientation == Vector3.back) && isClimbing)
        {
            return StartVelocity;
        }
        return new Vector2(-StartVelocity.x, StartVelocity.y);
    }

    public void ShowJumpPreview(Character character, Vector2 startVelocity)
    {
        // A new preview is spawned only when there is none or the held one has been deactivated;
        // otherwise the same object and equation are updated.
        if ((this.ProjectilePreview == null) || !this.ProjectilePreview.gameObject.activeSelf)
        {
            this.ProjectilePreview = GamePoolManager.Instance.Spawn(JumpPreviewPrefab, null, default(Vector3), default(Quaternion), true, true).GetComponent<ProjectilePreview>();
            this.ProjectilePreview.Equation = new Projectile2DEquation();
        }
        this.ProjectilePreview.Equation.StartPosition = character.transform.position;
        // Icon indices are rebuilt on every call. A blocker gets 0, plus 1 if Tank is unlocked and
        // 2 if Crawler is; a climber gets 2, a tank 1, and anything else 0.
        this.ProjectilePreview.UseableIconIndex.Clear();

        if (character.Behaviour is BlockerBehaviour)
        {
            this.ProjectilePreview.UseableIconIndex.Add(0);
            if (MutationSelector.Instance.IsAvailable(MutationType.Tank))
            {
                this.ProjectilePreview.UseableIconIndex.Add(1);
            }
            if (MutationSelector.Instance.IsAvailable(MutationType.Crawler))
            {
                this.ProjectilePreview.UseableIconIndex.Add(2);
            }
        }
        else if (character.Behaviour is ClimberBehaviour)
        {
            this.ProjectilePreview.UseableIconIndex.Add(2);
        }
        else if (character.Behaviour is TankBehaviour)
        {
            this.ProjectilePreview.UseableIconIndex.Add(1);
        }
        else
        {
            this.ProjectilePreview.UseableIconIndex.Add(0);
        }

        this.ProjectilePreview.Equation.StartVelocity = startVelocity;
        this.ProjectilePreview.transform.position = character.transform.position;
        this.ProjectilePreview.Draw();
    }
}
