/*
 * Holds inspector-edited settings for a moving object and, in LoadFromAsset, copies them onto a
 * prefab instance. The animation library and the asset itself go to the animation controller, and
 * speed and start flag go to the mover. Damage shape, offset and layers go to a child trigger
 * detection, and collider settings go to the first Collider2D found on the object or its children.
 * The behaviour's own Initialize is called last, once every value it reads has been assigned. The
 * Collider and Shape enums choose which concrete component type is cast and configured.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class MovingObjectAsset : CustomAssetObject
{
    /// <summary>
    /// None makes LoadFromAsset mark a found collider as unused (UseCollider false); Box and Circle
    /// select whether the collider is treated as BoxCollider2D or CircleCollider2D.
    /// </summary>
    public enum Collider
    {
        None,
        Box,
        Circle
    }

    public enum Shape
    {
        Box,
        Circle
    }

    [Group("Animations"), SerializeField]
    tk2dSpriteAnimation library;

    [Group("Animations"), ClipChooser("library")]
    public string MoveAnimation;

    [Group("Animations"), ClipChooser("library")]
    public string StandAnimation;

    [Group("Animations"), ClipChooser("library")]
    public string StopAnimation;

    [Group("Animations"), ClipChooser("library")]
    public string DisableAnimation;

    [Group("Animations"), ClipChooser("library")]
    public string HitAnimation;

    [Group("Animations"), ClipChooser("library")]
    public string DestroyAnimation;

    [Group("Sounds")]
    public FMODAsset StandSound;

    [Group("Sounds")]
    public FMODAsset DisableSound;

    [Group("Sounds")]
    public FMODAsset MoveSound;

    [Group("Sounds")]
    public FMODAsset StopSound;

    [Group("Sounds")]
    public FMODAsset HitSound;

    [Group("Behaviour")]
    public bool AttachOnCollide = true;

    [Group("Behaviour")]
    public bool HideOnDisable = false;

    [Group("Collider")]
    public Collider ColliderType;

    [Group("Collider")]
    public bool ColliderIsTrigger;

    [Group("Collider")]
    public PhysicsMaterial2D ColliderMaterial;

    [Group("Collider")]
    public Vector2 ColliderOffset;

    [Group("Collider")]
    public Vector2 BoxSize;

    [Group("Collider")]
    public float CircleRadius;

    [Group("Damage")]
    public bool ApplyDamage = true;

    [Group("Damage")]
    public Shape DamageShape;

    /// <summary>
    /// FormerlySerializedAs lets data saved under the name Offset (and Size, Radius below) still
    /// load into these fields.
    /// </summary>
    [Group("Damage"), FormerlySerializedAs("Offset")]
    public Vector2 DamageOffset;

    [Group("Damage"), FormerlySerializedAs("Size")]
    public Vector2 DamageSize;

    [Group("Damage"), FormerlySerializedAs("Radius")]
    public float DamageRadius;

    [Group("Damage")]
    public DamageType DamageType;

    [Group("Damage")]
    public LayerMask DamageAppliedTo;

    [Group("Movements")]
    public float Speed;

    [Group("Movements")]
    public bool MoveOnStart;


    public override void LoadFromAsset(GameObject gameObject)
    {
        base.LoadFromAsset(gameObject);
        var movingObject = gameObject.GetComponent<MovingObjectBehaviour>();
        // The controller is configured only when it is a MovingObjectAnimationController; its
        // Initialize runs after the library and Asset are assigned, so it can read both.
        var anim = movingObject.AnimationController as MovingObjectAnimationController;
        if (anim != null)
        {
            anim.DefaultAnimationLibrary = library;
            anim.Asset = this;
            anim.Initialize();
        }
        movingObject.HideOnDisable = HideOnDisable;
        movingObject.AttachOnCollide = AttachOnCollide;
        movingObject.Mover.MoveOnStart = MoveOnStart;
        movingObject.Mover.Speed = Speed;
        // Damage settings are written only when a TriggerDetection child exists; without one,
        // ApplyDamage and DamageType on the behaviour keep their prefab values.
        var t = gameObject.GetComponentInChildren<TriggerDetection>();
        if (t != null)
        {
            // DamageShape has to match the detection's concrete type, Box with BoxDetection and
            // Circle with SphereDetection, because the as-cast result is used without a null
            // check.
            switch (DamageShape)
            {
                case Shape.Box:
                    (t as BoxDetection).Size = DamageSize;
                    break;
                case Shape.Circle:
                    (t as SphereDetection).Radius = DamageRadius;
                    break;
            }
            movingObject.ApplyDamage = ApplyDamage;
            movingObject.DamageType = DamageType;
            // DamageOffset becomes the detection's local position, so it is measured from its
            // parent, not in world space.
            t.transform.localPosition = DamageOffset;
            t.Trigger.Layers = DamageAppliedTo;
        }
        // UseCollider is set true up front and switched back to false only in the default (None)
        // branch, so a found collider is used for Box and Circle.
        var collider = gameObject.GetComponentInChildren<Collider2D>();
        if (collider != null)
        {
            collider.sharedMaterial = ColliderMaterial;
            collider.isTrigger = ColliderIsTrigger;
            movingObject.UseCollider = true;
            switch(ColliderType)
            {
                // As with the damage shape, ColliderType must match the collider's actual class,
                // since each branch casts and dereferences the result directly.
                case Collider.Box:
                    (collider as BoxCollider2D).enabled = true;
                    (collider as BoxCollider2D).size = BoxSize;
                    (collider as BoxCollider2D).offset = ColliderOffset;
                    break;
                case Collider.Circle:
                    (collider as CircleCollider2D).enabled = true;
                    (collider as CircleCollider2D).radius = CircleRadius;
                    (collider as CircleCollider2D).offset = ColliderOffset;
                    break;
                default:
                    movingObject.UseCollider = false;
                    break;
            }
        }
        else if (ColliderType != Collider.None)
        {
            Debug.LogWarningFormat("There is no collider in the prefab {0} used in asset {1}", gameObject.name, name);
        }

        // Runs after all fields above are set, since the behaviour is configured entirely by this
        // method before it starts.
        movingObject.Initialize();
    }
}
