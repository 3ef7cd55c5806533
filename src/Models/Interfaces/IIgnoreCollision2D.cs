/*
 * Turns ignoring collisions with a given Collider2D on or off, and queries that state.
 */
using UnityEngine;

public interface IIgnoreCollision2D
{
    void IgnoreCollision(Collider2D other, bool ignore);
    bool IsCollisionIgnored(Collider2D other);
}
