/*
 * Receives the GameObject that a particle collided with, in 2D.
 */
using UnityEngine;

public interface IParticleCollision2D
{
    void OnParticleCollision(GameObject other);
}
