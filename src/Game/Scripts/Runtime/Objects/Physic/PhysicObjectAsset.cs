/*
 * Carries settings for a physics-driven object and copies them onto its PhysicObjectBehaviour in
 * LoadFromAsset. Start direction and force, gravity, rotation lock and a fresh physics material go
 * to the Physic component, and both the physics collider and the damage trigger are sized as
 * circles. Damage, explosion and target-layer settings are then copied, the animation controller
 * is either started or disabled, and the sound players are given or cleared of their sounds. The
 * behaviour keeps a reference to this asset as SharedAsset, and its Initialize is called only at
 * the very end.
 */
using UnityEngine;
using UnityEngine.Serialization;


public class PhysicObjectAsset : CustomAssetObject
{
    [Group("Behaviour"),SerializeField]
    private bool carryParent;

    [Group("Physic"),SerializeField]
    private bool allowRotation = true;

    [Group("Physic"),SerializeField]
    private float ignoreCollisionDuration;

    [Group("Physic"),SerializeField]
    private Vector2 startDirection;

    [Group("Physic"),SerializeField]
    private float startForce;

    [Group("Physic")]
    public float StartAngularVelocity;

    [Group("Physic"),SerializeField]
    private float GravityScale = 1;

    [Group("Physic"),SerializeField]
    private float Friction;

    [Group("Physic"),SerializeField]
    private float Bounciness;

    [Group("Collider")]
    public float ColliderRadius;

    [Group("Collider")]
    public Vector2 ColliderOffset;

    /// <summary>
    /// Edited as a bit mask over ExplodeSurface, so several surfaces can be combined in one value.
    /// </summary>
    [Group("Collider"), BitMask(typeof(PhysicObjectBehaviour.ExplodeSurface))]
    public PhysicObjectBehaviour.ExplodeSurface ExplodeOn;

    [Group("Collider")]
    public float DamageRadius;

    [Group("Collider")]
    public Vector2 DamageOffset;

    [Group("Damage"), FormerlySerializedAs("DamageCharacterOnHit")]
    public bool DamageCharacterOnTrigger;

    [Group("Damage")]
    public bool DamageCharacterOnCollide;

    [Group("Damage")]
    public bool AttachToParent;

    [Group("Damage")]
    public float DamageAmount;

    [Group("Damage")]
    public DamageType DamageType;

    [Group("Collider"), FormerlySerializedAs("DamageAppliedTo")]
    public LayerMask TargetLayers;

    [Group("Damage")]
    public ExplosionAsset Explosion;

    [Group("Animations"), SerializeField]
    private tk2dSpriteAnimation library;

    [Group("Animations"), ClipChooser("library"), FormerlySerializedAs("Animation")]
    public string MoveAnimation;

    [Group("Animations"), ClipChooser("library")]
    public string StopAnimation;

    [Group("Animations"), ClipChooser("library")]
    public string HitAnimation;

    [Group("Animations")]
    public VisualEffect ExplodeEffect;

    [Group("Animations")]
    public bool SnapEffectPosition;

    [Group("Animations"), SerializeField]
    private bool playAnimation = true;

    [Group("Sounds")]
    public FMODAsset RollingSound;

    [Group("Sounds")]
    public FMODAsset HitSound;

    [Group("Sounds")]
    public string HitSoundParam;

    [Group("Sounds")]
    public float RolDetectionRadius;

    public override void LoadFromAsset(GameObject gameObject)
    {
        base.LoadFromAsset(gameObject);

        PhysicObjectBehaviour obj = gameObject.GetComponent<PhysicObjectBehaviour>();

        // Stored before anything else so the behaviour can reach the full asset, not just the
        // values copied below.
        obj.SharedAsset = this;

        obj.CarryParent = carryParent;
        obj.IgnoreCollisionDuration = ignoreCollisionDuration;

        obj.Physic.StartDirection = startDirection;
        obj.Physic.StartForce = startForce;

        obj.Physic.GravityScale = GravityScale;
        // freezeRotation is the inverse of allowRotation: allowRotation false locks the body's
        // rotation.
        obj.Physic.Body.freezeRotation = !allowRotation;
        // A new PhysicsMaterial2D is built on every load and assigned to this collider alone, so
        // Friction and Bounciness never change a material shared with other objects.
        obj.Physic.Collider.sharedMaterial = new PhysicsMaterial2D()
        {
            friction = Friction,
            bounciness = Bounciness
        };

        // Both the physics collider and DamageTriger must be CircleCollider2D, because the as-cast
        // results are dereferenced without a check.
        var sphere = obj.Physic.Collider as CircleCollider2D;
        sphere.radius = ColliderRadius;
        sphere.offset = ColliderOffset;

        var damageSphere = obj.DamageTriger as CircleCollider2D;
        damageSphere.radius = DamageRadius;
        damageSphere.offset = DamageOffset;

        obj.ExplodeOn = ExplodeOn;
        obj.DamageAmount = DamageAmount;
        obj.DamageCharacterOnTrigger = DamageCharacterOnTrigger;
        obj.DamageCharacterOnCollide = DamageCharacterOnCollide;
        obj.DamageType = DamageType;
        obj.TargetLayers = TargetLayers;
        obj.Explosion = Explosion;
        obj.DefaultLayer = (int) Layer;


        PhysicObjectAnimationController controller = obj.AnimationController as PhysicObjectAnimationController;
        // When playAnimation is false, the library is still assigned but ExplodeEffect is cleared
        // and the animator's object is deactivated. Initialize and PlayMove run only when playing,
        // and PlayMove comes after Initialize so the library and effect are already set.
        if (playAnimation)
        {
            controller.Animator.gameObject.SetActive(true);
            controller.ExplodeEffect = ExplodeEffect;
            controller.DefaultAnimationLibrary = library;
            controller.SnapExplosion = SnapEffectPosition;
            controller.Initialize();
            controller.PlayMove();
        }
        else
        {
            controller.DefaultAnimationLibrary = library;
            controller.ExplodeEffect = null;
            controller.Animator.gameObject.SetActive(false);

        }

        // RollingTrigger decides sound setup: without it, both players get null sounds, clearing
        // any earlier assignment. With it, its Detection must be a SphereDetection for the radius
        // cast to work.
        if (obj.RollingTrigger != null)
        {
            obj.HitPlayer.Sound = HitSound;
            obj.RollPlayer.Sound = RollingSound;
            (obj.RollingTrigger.Detection as SphereDetection).Radius = RolDetectionRadius;
        }
        else
        {
            obj.HitPlayer.Sound = null;
            obj.RollPlayer.Sound = null;
        }


        // Called last so the behaviour starts from every value assigned above.
        obj.Initialize();
    }
}
