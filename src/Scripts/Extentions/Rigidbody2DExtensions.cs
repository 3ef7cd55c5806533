/*
 * Stops a 2D body by zeroing its linear and angular velocity.
 */
using UnityEngine;

public static class Rigidbody2DExtensions
{
    public static void ResetVelocity(this Rigidbody2D body)
    {
        body.velocity = Vector2.zero;
        body.angularVelocity = 0f;
    }
}
