/*
 * Shows a projectile's sprite only while its body is moving, turning the sprite's right axis along
 * the velocity and snapping it back to its parent's origin every frame; spawning and despawning
 * start it hidden.
 */
using UnityEngine;

public class ProjectileAnimationController : BaseComponent
{
    [SerializeField]
    private SpitBehaviour behaviour;

    [SerializeField]
    private MeshRenderer sprite;

    private void OnSpawned()
    {
        sprite.enabled = false;
    }

    private void OnDespawned()
    {
        sprite.enabled = false;
    }


    public void Update()
    {
        transform.localPosition = Vector3.zero;

        if (behaviour.Body.velocity != Vector2.zero)
        {
            sprite.enabled = true;
            transform.right = behaviour.Body.velocity;
        }
        else
        {
            sprite.enabled = false;
        }
    }
}
