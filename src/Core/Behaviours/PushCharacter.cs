using UnityEngine;

/// <summary>
/// Behaviour that pushes a character using its force.
/// </summary>
[SerializeInEditor]
public class PushCharacter : BaseComponent
{
    /// <summary>
    /// Raises the trigger enter2 d event.
    /// </summary>
    /// <param name="collision">Collision.</param>
    public void OnTriggerEnter2D(Collider2D collision)
    {
        Character character;
        if (collision.gameObject.GetComponentInChildren(out character))
        {
            if (character.Components.Patroller != null)
            {
                // Here the patroller is only interrupted, and the mover is always pushed, even
                // when a patroller exists.
                character.Components.Patroller.Interrupt();
            }

            character.Components.Mover.Push();
        }
    }
}
