/*
 * Runner mutation: decides when a zombie may start running and restores its altered stats when the
 * mutation is cancelled. StartMutation snapshots the fall-death threshold and attack range into a
 * Reseter, and CancelMutation writes them back, so the two must be called in that order.
 */
using UnityEngine;

public class RunnerMutation : CharacterMutation
{
    [Group("Movements")]
    public float DeathVelocityThreshold = 8f;
    [Group("Runner")]
    public float Duration;
    [Group("Runner")]
    public float AttackRange;
    private readonly Reseter reseter = new Reseter();

    public override bool CanUse(CharacterBehaviour behaviour)
    {
        // The behaviour is cast to ZombieBehaviour, so every caller is expected to pass one.
        bool result = (behaviour as ZombieBehaviour).CanStartRunning();

        if (behaviour is ClimberBehaviour)
        {
            var moveable = behaviour.Mover;

            // Climbers also need to be grounded or in a climbing-related state.
            result = result && (moveable.IsGrounded ||  moveable.State == MoveableState.Climbing || moveable.State == MoveableState.Stepping || moveable.State == MoveableState.StartClimbing);
        }

        return result;
    }

    public override void StartMutation(Character character)
    {
        base.StartMutation(character);
        // One snapshot per RunnerMutation instance; another Save overwrites it.
        reseter.Save(character.Behaviour);
    }

    public override void CancelMutation(Character character)
    {
        base.CancelMutation(character);
        reseter.Reset(character.Behaviour);
    }

    class Reseter : IMutationReset
    {
        float deathVelocity;
        float defaultAttackRange;

        public void Reset(CharacterBehaviour behaviour)
        {
            var zombie = behaviour as ZombieBehaviour;

            zombie.FallDamage.DeathVelocityThreshold = deathVelocity;
            zombie.Attacker.AttackRange = defaultAttackRange;
            // Default speed goes back to Walk, and a character already moving or climbing has its
            // current speed reapplied immediately.
            zombie.Mover.DefaultSpeed = MoveSpeed.Walk;

            if (zombie.Mover.State == MoveableState.Moving || zombie.Mover.State == MoveableState.Climbing)
            {
                zombie.Mover.SetSpeed(zombie.DefaultSpeed, true);
            }
        }

        public void Save(CharacterBehaviour behaviour)
        {
            var zombie = behaviour as ZombieBehaviour;

            deathVelocity = zombie.FallDamage.DeathVelocityThreshold;
            defaultAttackRange = zombie.Attacker.AttackRange;
        }
    }
}
