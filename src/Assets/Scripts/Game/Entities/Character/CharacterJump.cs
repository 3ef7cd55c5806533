/*
 * Launches a character standing next to this object into a projectile jump. Once the object is
 * deserialized, a projectile equation is built from this object's position and the configured
 * start velocity. ApplyJumpCharacter then checks that the target is grounded and horizontally
 * close, snaps it onto this object's x, turns it to face the sign of the velocity and hands the
 * equation to its mover.
 */
using UnityEngine;

[SerializeInEditor("Jump", true, true, false)]
public class CharacterJump : BaseComponent, IDeserializable
{
    [SerializeInEditor("Start Velocity", true, false, false)]
    private Vector2 startVelocity;
    private Projectile2DEquation equation;

    public void OnDeserialized()
    {

    }

    public void OnGameObjectDeserialized()
    {
        // The start position is copied from the transform at this moment, so moving this object
        // afterwards does not move where the jump starts.
        equation = new Projectile2DEquation { StartPosition = transform.position, StartVelocity = startVelocity };
    }

    private bool CheckTargetPosition(Character character)
    {
        float distance = Mathf.Abs(character.transform.position.x - transform.position.x);

        // For example, a character at x 3.1 with this object at x 3.0 gives a distance of 0.1, so
        // it passes and is snapped to exactly 3.0 before jumping.
        if (distance <= 0.15f && character.Components.Mover.IsGrounded)
        {
            character.transform.SetX(transform.position.x);
            return true;
        }

        return false;
    }

    public void ApplyJumpCharacter(GameObject target)
    {
        Character character;

        if (target.GetComponent(out character))
        {
            if (CheckTargetPosition(character))
            {
                ApplyOnTarget(character);
            }
        }
    }

    private void ApplyOnTarget(Character character)
    {
        CharacterBehaviour behaviour = character.Behaviour;

        if (behaviour == null)
            return;

        // A zero horizontal velocity counts as facing forward.
        behaviour.Mover.Orientation = equation.StartVelocity.x >= 0 ? Vector3.forward : Vector3.back;
        behaviour.Mover.Jump(equation);
    }
}
