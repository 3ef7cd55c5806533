/*
 * Configures a sentry gun object from inspector settings for health, vision, attack, throwables
 * and rendering. LoadFromAsset runs the base load, gives the SentryGunBehaviour a reference back
 * to this asset, and then calls SetHealth, SetVision, SetAttack and SetRenderer in that order.
 * Each step writes into one component reached through the behaviour: health, a ray-cone vision
 * detection, the attacker and thrower, and the animation controller. The behaviour's Initialize
 * runs last, after every component has its values. The steps are virtual, so a derived asset can
 * change one part and keep the rest.
 */
using UnityEngine;

[System.Serializable]
public class SentryGunAsset : CustomAssetObject
{
    [Group("Health")]
    public float Hp = 100;

    [Group("Health")]
    public bool Invincible;

    [Group("Health")]
    public DamageMultiplierDictionary DamageMultipliers;


    [Group("Vision")]
    public DetectionAsset AllDetection;

    [Group("Vision")]
    public DetectionAsset HumanDetection;

    [Group("Vision")]
    public DetectionAsset ZombieDetection;


    [Group("Vision"), Direction(DirectionAxis.X)]
    public Vector3 GeneralDirection = new Vector3(1, 0, 0);

    [Group("Vision"), Range(-90, 90)]
    public float DeviationAngle;

    [Group("Vision"), Range(0, 180)]
    public float FieldOfView = 70;

    [Group("Vision")]
    public float Distance = 10;

    /// <summary>
    /// A minimum of 3 rays is enforced by the inspector; the value goes to the ray-cone detection
    /// as RayCount.
    /// </summary>
    [Group("Vision"), Min(3)]
    public int RayCount = 5;


    [Group("Attack")]
    public DamageType DamageType;

    [Group("Attack")]
    public bool HitMultipleTargets;

    [Group("Attack")]
    public float Damage;

    /// <summary>
    /// Range 0 to 1; copied to the attacker with HitMultipleTargets and MaxTargets, which ranges
    /// from 2 to 10.
    /// </summary>
    [Group("Attack"), Range(0, 1)]
    public float NextTargetsDamageMultiplier = 1;

    [Group("Attack"), Range(2, 10)]
    public int MaxTargets = 2;

    /// <summary>
    /// Hidden from the default inspector; the MultiRange attribute on DefaultDamageChance names
    /// this field and MissChance, so they are set through that field's control.
    /// </summary>
    [HideInInspector]
    public float CriticalDamageChance;

    [Group("Attack")]
    public float CriticalMutliplier = 2;

    [HideInInspector]
    public float MissChance;

    [Group("Attack")]
    public float AimRange = 1;

    [Group("Attack")]
    public float AttackRange = 5;

    [Group("Attack")]
    public float DamageRange = 6;

    /// <summary>
    /// A minimum of 0.001 keeps the frequency above zero.
    /// </summary>
    [Group("Attack"), Min(0.001f)]
    public float AttackFrequency = 1;

    [Group("Attack"), MultiRange(0, 100, nameof(CriticalDamageChance), nameof(MissChance))]
    public float DefaultDamageChance = 100f;


    [Group("Thrower")]
    public PhysicObjectAsset[] ThrowableObjects;


    [Group("Renderer"), SpriteSelector(nameof(SpriteIndex))]
    public tk2dSpriteCollectionData SpriteCollection;

    /// <summary>
    /// Hidden; the SpriteSelector on SpriteCollection picks this index.
    /// </summary>
    [Group("Renderer"), HideInInspector]
    public int SpriteIndex;


    [Group("Animations")]
    public tk2dSpriteAnimation Animation;

    [Group("Animations"), ClipChooser(nameof(Animation))]
    public string ActiveAnimation;

    [Group("Animations"), ClipChooser(nameof(Animation))]
    public string InactiveAnimation;

    [Group("Animations"), ClipChooser(nameof(Animation))]
    public string ActivateAnimation;

    [Group("Animations"), ClipChooser(nameof(Animation))]
    public string DeactivateAnimation;

    [Group("Animations"), ClipChooser(nameof(Animation))]
    public string FireAnimation;

    [Group("Animations"), ClipChooser(nameof(Animation))]
    public string Turn;

    [Group("Animations"), ClipChooser(nameof(Animation))]
    public string HitAnimation;

    [Group("Animations"), ClipChooser(nameof(Animation))]
    public string BreakAnimation;


    /// <summary>
    /// The SentryGunSBehaviour component must be on the object; the configuration steps run before
    /// Initialize so it sees their values.
    /// </summary>
    public override void LoadFromAsset(GameObject gameObject)
    {
        base.LoadFromAsset(gameObject);
        var sentryGun = gameObject.GetComponent<SentryGunBehaviour>();
        sentryGun.SentryGunAsset = this;

        SetHealth(sentryGun);
        SetVision(sentryGun);
        SetAttack(sentryGun);
        SetRenderer(sentryGun);

        sentryGun.Initialize();
    }

    protected virtual void SetHealth(SentryGunBehaviour behaviour)
    {
        var health = behaviour.Components.Health;
        // Hp sets both the current and the maximum value, so the gun starts at full health.
        health.MaxHp = health.Hp = Hp;
        health.Invincible = Invincible;
        health.DamageMultipliers = DamageMultipliers;
    }

    protected virtual void SetVision(SentryGunBehaviour behaviour)
    {
        // Requires the vision detection to be a RayConeDetection; the as cast yields null
        // otherwise, and the next line throws.
        var detection = behaviour.Components.Vision.Detection as RayConeDetection;

        detection.GeneralDirection = GeneralDirection;
        detection.DeviationAngle = DeviationAngle;
        detection.Angle = FieldOfView;
        detection.Distance = Distance;
        detection.RayCount = RayCount;
    }

    protected virtual void SetAttack(SentryGunBehaviour behaviour)
    {
        var attacker = behaviour.Components.Attacker;
        var thrower = behaviour.Components.PhysicObjectThrower;

        attacker.Damage = Damage;
        attacker.HitMultipleTargets = HitMultipleTargets;
        attacker.NextTargetsDamageMultiplier = NextTargetsDamageMultiplier;
        attacker.MaxTargets = MaxTargets;
        attacker.AttackRange = AttackRange;
        attacker.DamageRange = DamageRange;
        attacker.AimRange = AimRange;
        // With an infinite stop time the attacker never stops aiming because of time.
        attacker.StopAimingTime = float.PositiveInfinity;
        attacker.DamageType = DamageType;
        attacker.AttackFrequency = AttackFrequency;

        thrower.PhysicObjects = ThrowableObjects;
    }

    protected virtual void SetRenderer(SentryGunBehaviour behaviour)
    {
        var animator = behaviour.AnimationController;
        // The sprite is picked from the collection by SpriteIndex, and Animation becomes the
        // controller's default library.
        animator.Animator.Sprite.SetSprite(SpriteCollection, SpriteIndex);
        animator.DefaultAnimationLibrary = Animation;
    }
}
