/*
 * Spawns a physics prop from one of the configured assets and launches it, mirroring its start
 * direction and spin to the thrower's facing.
 */
using UnityEngine;

public class PhysicObjectThrower : BaseComponent
{
    [SerializeField]
    private PhysicObjectAsset[] physicObjects;

    public PhysicObjectAsset[] PhysicObjects
    {
        get
        {
            return physicObjects;
        }

        set
        {
            physicObjects = value;
        }
    }

    public void Throw(Collider2D thrower, GameObject parent, Health health, Vector2 position, Vector3 orientation, int index)
    {
        var asset = physicObjects[index];
        var barrel = asset.CreateGameObject(null, position, true).GetComponent<PhysicObjectBehaviour>();
        // Vector3.back mirrors the object on x; any other orientation keeps normal scale.
        barrel.transform.localScale = orientation == Vector3.back ? new Vector3(-1, 1, 1) : new Vector3(1, 1, 1);
        if (barrel.CarryParent)
        {
            barrel.SetParent(parent, health);
        }
        barrel.ExplosionParent = asset.AttachToParent ? transform : null;
        barrel.IgnoreCollisions(thrower, true);
        // Example: orientation (0,0,-1) gives direction -1, so StartDirection (2,3) becomes
        // (-2,3), and a StartAngularVelocity of 30 gives +30 instead of -30.
        var direction = Mathf.Sign(orientation.z);
        var startDirection = barrel.Physic.StartDirection;
        startDirection.x *= direction;
        barrel.Physic.StartDirection = startDirection;
        barrel.Physic.Body.angularVelocity = -asset.StartAngularVelocity * direction;
        barrel.Physic.Throw();
    }
}
