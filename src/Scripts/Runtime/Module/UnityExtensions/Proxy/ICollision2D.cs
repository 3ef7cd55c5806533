using UnityEngine;

/// <summary>
/// Receiver of 2D collisions reported by a <see cref="CollisionProxy2D"/>.
/// </summary>
public interface ICollision2D
{
    void OnCollisionEnter2D(Collision2D collision);
    void OnCollisionExit2D(Collision2D collision);
}
