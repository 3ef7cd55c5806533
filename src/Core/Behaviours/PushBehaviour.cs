using UnityEngine;

/// <summary>
/// A behaviour that pushes charactes that touches its collider.
/// </summary>
public class PushBehaviour : BaseComponent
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
            // A patroller, when present, takes the push instead of the mover. Non-characters are
            // pushed only if the collider's own GameObject carries a SpitBehaviour.
            if (character.Components.Patroller != null)
            {
                character.Components.Patroller.Push();
            }
            else
            {
                character.Components.Mover.Push();
            }
        }
        else
        {
            SpitBehaviour spit = collision.GetComponent<SpitBehaviour>();
            if (spit != null)
            {
                spit.Push();
            }
        }
    }
}
