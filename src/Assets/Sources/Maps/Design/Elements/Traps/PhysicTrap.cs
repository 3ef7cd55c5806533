/*
 * Kills anything with Health that touches the trap's trigger, optionally only while the trap's
 * body is moving. Deserialization or signals switch the body between kinematic and gravity-driven.
 */
using System;
using UnityEngine;

[SerializeInEditor("Physic Trap")]
public class PhysicTrap : BaseComponent,ITrigger2D, IDeserializable
{
    [SerializeField]
    private bool activeOnlyWhenMoving = true;

    [SerializeField]
    [SerializeInEditor("Is Kinematic")]
    private bool isKinematic;
    [SerializeField]
    private Rigidbody2D body;
    [SerializeField]
    private Collider2D collider;
    [SerializeField]
    private Tag ignoredCollisionWith;
    [SerializeField]
    private DamageType damageType;
    public void OnDeserialized()
    {

    }

    [SerializeField]
    private bool disableOnDettach;

    public void OnGameObjectDeserialized()
    {
        if (!CanExecute)
        {
            return;
        }
        // Kinematic means no gravity; otherwise the body is dynamic with a gravity scale of 1.
        body.gravityScale = isKinematic ? 0 : 1;
        body.isKinematic = isKinematic;
    }

    [SignalReceiver]
    public void SetGravityOn()
    {
        body.gravityScale = 1;
        body.isKinematic = false;
    }

    [SignalReceiver]
    public void SetGravityOff()
    {
        body.gravityScale = 0;
        body.isKinematic = true;
    }


    public void OnDettach()
    {
        if (disableOnDettach)
        {
            gameObject.SetActive(false);
        }
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if ( Execution.SceneMode == Execution.Mode.Edition)
        {
            return;
        }

        Health health;
        if (collision.gameObject.GetComponentInChildren(out health))
        {
            // Moving means a squared speed of at least 0.001 or an angular speed above 0.1 degrees
            // per second; with activeOnlyWhenMoving off, any contact kills.
            if (!activeOnlyWhenMoving || (body.velocity.sqrMagnitude >= 0.001f || Math.Abs(body.angularVelocity) > 0.1f))
            {
                // The pair is ignored before the kill so the same collider does not hit the trap
                // again.
                Physics2D.IgnoreCollision(collision, collider);
                health.Kill(collision.transform, damageType);
            }
        }
        else if (collision.gameObject.HasAnyTags(ignoredCollisionWith))
        {
            // Tagged colliders without Health are excluded from further contact with the trap.
            Physics2D.IgnoreCollision(collision, collider);
        }
    }

    public void OnTriggerExit2D(Collider2D other)
    {

    }
}
