/*
 * A mutation usable only on a contaminable human that is grounded or climbing; starting it kills
 * the character with Contamination damage.
 */
using UnityEngine;

public class ContaminationMutation : CharacterMutation
{
    public override void StartMutation(Character character)
    {
        base.StartMutation(character);

        character.Behaviour.Health.Kill(null, DamageType.Contamination, true);
    }

    public override bool CanUse(CharacterBehaviour behaviour)
    {
        HumanBehaviour human = behaviour as HumanBehaviour;
        Moveable mover = behaviour.Mover;

        // Climbing counts as grounded for this check.
        bool grounded = mover.IsGrounded || mover.IsClimbing();

        return human != null && human.IsContaminable && grounded;
    }
}
