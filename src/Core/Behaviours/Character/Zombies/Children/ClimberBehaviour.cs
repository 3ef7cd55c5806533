/*
 * Specialises the zombie behaviour for the climber. It caches the climber animation controller
 * and, when a mutation starts, the ClimberMutation whose Explosion, DnaGain and Scream values feed
 * the boomer, sacrifice and screamer effects. Landing unfreezes the climber and sends it back to
 * its default speed. A wall hit during a jump only clears velocity. OnMutationStart has to run
 * before those effect methods, because ClimberMutation stays null until then.
 */
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(ClimberAnimationController))]
public class ClimberBehaviour : ZombieBehaviour
{
    /// <summary>
    /// Filled in by OnMutationStart from the mutation's transformation. It is null before that, or
    /// when the transformation is not a ClimberMutation.
    /// </summary>
    [System.NonSerialized] public ClimberMutation ClimberMutation;

    protected ClimberAnimationController ZombieAnimation;

    protected override void OnAwake()
    {
        base.OnAwake();

        // The as cast leaves this null if AnimationController is another type. CancelClimb and
        // StartDecelerating both use it.
        this.ZombieAnimation = this.AnimationController as ClimberAnimationController;
    }

    public override void UnsetStatic()
    {
        base.UnsetStatic();

        this.IgnoredByAttacker(false);
        this.Unfreeze();
        this.EnableSenses(true);
    }

    public override void OnMutationStart(CharacterMutation mutation, bool playAnimation)
    {
        base.OnMutationStart(mutation, playAnimation);

        this.ClimberMutation = this.Mutation.Transformation as ClimberMutation;

        // Saves the attacker's range at the moment the mutation starts as the default range.
        this.DefaultAttackRange = this.Attacker.AttackRange;
    }

    public override void OnHitGround(float velocity)
    {
        // While exploding, a landing changes nothing: no unfreeze, no senses and no movement.
        if (this.Exploding)
            return;

        this.Freeze(false);
        this.EnableSenses(true);

        // A landing ends the jump only when the active mutation is the jump type.
        if (this.Mutation.EffectType == MutationType.Jump)
            this.StopJump();

        this.Mover.Move(this.DefaultSpeed, false);
    }

    public override void OnAttackStart()
    {
        this.OnAttack();
    }
    
    public override void OnHitWall(Vector2 normal)
    {
        // In mid-jump, only an exact left or right normal clears velocity, so a slanted normal
        // does nothing. Outside a jump, the base wall handling runs.
        if (this.Mover.State == MoveableState.Jumping || this.Mover.State == MoveableState.JumpFalling)
        {
            if (normal == Vector2.left || normal == Vector2.right)
            {
                this.Mover.ResetVelocity();
            }
        }
        else
        {
            base.OnHitWall(normal);
        }
    }

    public override void AfterHitGround()
    {
        this.Freeze(false);
        
        // On a moving object the climber stays where it landed instead of resuming its default
        // speed.
        if(!this.Mover.OnMovingObject)
            this.Mover.Move(this.DefaultSpeed, true);
    }

    public override void OnFall()
    {
        base.OnFall();
        // Turns the climber component back on so it can act again during the fall.
        this.Climber.Enable(true);
    }

    protected override void CancelClimb()
    {
        this.ZombieAnimation.ResetStepping();
        this.Mover.Fall();
    }

    public override void ApplyBoomerEffect(BoomerMutation mutation)
    {
        this.AlertExplosion(mutation);
        this.Explode(this.ClimberMutation.Explosion);
    }

    public override void ApplySacrificeEffect(SacrificeMutation mutation)
    {
        this.Sacrifice(this.ClimberMutation.DnaGain);
    }

    public override void ApplyScreamerEffect(ScreamerMutation mutation)
    {
        this.Scream(this.ClimberMutation.Scream);
    }

    protected override void StartDecelerating()
    {
        ZombieAnimation.PlayRunnerStop();
        Decelerating = true;
    }

    public override void OnSpit()
    {
        this.SpitMutation.Crawler.LaunchProjectile(this.transform);
    }
}
