/*
 * Scatters a set of 2D rigidbodies outward from a point near center on spawn and puts them back on
 * despawn. OnCreate records each body's local position. OnSpawned makes the bodies dynamic, then
 * pushes each one away with a random force and a fixed torque. OnDespawned makes them kinematic
 * again and restores the recorded positions with no rotation, so OnCreate has to run before it.
 */
using UnityEngine;

public class ApplyForce : BaseComponent
{
    [SerializeField]
    private Transform center;

    [SerializeField]
    private Rigidbody2D[] rigidbodies;

    private Vector3[] defaultPosition;

    protected override void OnCreate()
    {
        defaultPosition = new Vector3[rigidbodies.Length];

        for(var i = 0; i < rigidbodies.Length; i++)
        {
            defaultPosition[i] = rigidbodies[i].transform.localPosition;
        }
    }

    private void OnSpawned()
    {
        var pos = new Vector2(center.position.x, center.position.y + Random.Range(0F, 0.25F));

        for(var i = 0; i < rigidbodies.Length; i++)
        {
            rigidbodies[i].isKinematic = false;
            AddExplosionForce(rigidbodies[i], 400F + Random.Range(0F, 200F), pos, 2F);
            rigidbodies[i].AddTorque(5F);
        }
    }

    private void OnDespawned()
    {
        for(var i = 0; i < rigidbodies.Length; i++)
        {
            rigidbodies[i].isKinematic = true;

            // Reset position
            rigidbodies[i].transform.localPosition = defaultPosition[i];
            rigidbodies[i].transform.localRotation = Quaternion.identity;

            // Reset velocity
            rigidbodies[i].ResetVelocity();
        }
    }

    private void AddExplosionForce(Rigidbody2D body, float explosionForce, Vector3 explosionPosition,
        float explosionRadius)
    {
        var posDiff = body.transform.position - explosionPosition;
        // Force falls off linearly with distance: a body 1 unit from the point with radius 2 gets
        // factor 0.5, so a 400–600 base force becomes 200–300.
        var explosionDistance = 1 - (posDiff.magnitude / explosionRadius);

        body.AddForce((posDiff.normalized * explosionForce) * explosionDistance);
    }
}
