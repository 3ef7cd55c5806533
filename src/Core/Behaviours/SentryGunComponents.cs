using System;
using UnityEngine;

/// <summary>
/// Sentry gun components.
/// </summary>
[Serializable]
public class SentryGunComponents
{
    /// <summary>
    /// The game object.
    /// </summary>
    [SerializeField]
    private GameObject gameObject;

    /// <summary>
    /// The asset.
    /// </summary>
    [SerializeField]
    private AssetComponent asset;

    /// <summary>
    /// The health.
    /// </summary>
    [SerializeField]
    private Health health;

    /// <summary>
    /// The vision.
    /// </summary>
    [SerializeField]
    private Trigger vision;

    /// <summary>
    /// The attacker.
    /// </summary>
    [SerializeField]
    private Attacker attacker;

    /// <summary>
    /// The collider.
    /// </summary>
    [SerializeField]
    private BoxCollider2D collider;

    /// <summary>
    /// The end game target.
    /// </summary>
    [SerializeField]
    private EndGameTarget endGameTarget;

    /// <summary>
    /// The physic object thrower.
    /// </summary>
    [SerializeField]
    private PhysicObjectThrower physicObjectThrower;

    /// <summary>
    /// The orientation.
    /// </summary>
    [SerializeField]
    private ObjectOrientation orientation;

    /// <summary>
    /// Gets the game object.
    /// </summary>
    public GameObject GameObject
    {
        // Nothing here checks that a field is assigned. Each accessor returns the serialized
        // reference as is.
        get
        {
            return gameObject;
        }
    }

    /// <summary>
    /// Gets the asset.
    /// </summary>
    public AssetComponent Asset
    {
        get
        {
            return asset;
        }
    }

    /// <summary>
    /// Gets the health.
    /// </summary>
    public Health Health
    {
        get
        {
            return health;
        }
    }

    /// <summary>
    /// Gets the vision.
    /// </summary>
    public Trigger Vision
    {
        get
        {
            // Its layers and tags are overwritten from the detection asset when the sentry gun is
            // deserialized with vision enabled.
            return vision;
        }
    }

    /// <summary>
    /// Gets the attacker.
    /// </summary>
    public Attacker Attacker
    {
        get
        {
            return attacker;
        }
    }

    /// <summary>
    /// Gets the collider.
    /// </summary>
    public BoxCollider2D Collider
    {
        get
        {
            // SentryGunBehaviour toggles this collider's enabled flag, and the animation
            // controller passes it to the thrower.
            return collider;
        }
    }

    /// <summary>
    /// Gets the end game target.
    /// </summary>
    public EndGameTarget EndGameTarget
    {
        get
        {
            return endGameTarget;
        }
    }

    /// <summary>
    /// Gets the physic object thrower.
    /// </summary>
    public PhysicObjectThrower PhysicObjectThrower
    {
        get
        {
            return physicObjectThrower;
        }
    }

    /// <summary>
    /// Gets the orientation.
    /// </summary>
    public ObjectOrientation Orientation
    {
        get
        {
            return orientation;
        }
    }
}
