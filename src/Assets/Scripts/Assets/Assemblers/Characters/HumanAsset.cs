/*
 * Copies the inspector settings of a human character onto the components of a spawned character,
 * through three overrides of the base asset: SetBehaviour, SetMovements and SetAttack. Each
 * override runs its base version first and then writes into the HumanBehaviour, the danger and
 * alert SphereDetection zones, the rage component, fall damage, the weapon and the object thrower.
 * The fields are plain serialized settings grouped for the inspector, and the overrides only read
 * them, so the asset keeps no state between characters. The weapon is initialized only after its
 * magazine and every attack setting have been assigned.
 */
using UnityEngine;

/// <summary>
/// A regular human
/// </summary>
[System.Serializable]
public class HumanAsset : CharacterAsset
{
    [Group("Behaviour")]
    public HumanAttitude Attitude = HumanAttitude.Neutral;

    /// <summary>
    /// Written in SetBehaviour to the radius of the danger zone's SphereDetection; AlertRadius goes
    /// to the alert zone the same way.
    /// </summary>
    [Min(0), Group("Behaviour")]
    public float DangerRadius = 2;

    [Min(0), Group("Behaviour")]
    public float AlertRadius = 5;

    /// <summary>
    /// Passed to the behaviour as the radius used when it relays an alert, together with
    /// AlertRelayRatio.
    /// </summary>
    [Min(0), Group("Behaviour")]
    public float AlertRelayRadius = 4;

    [Range(0, 1), Tooltip("Percentage of relay reduction when alerted by another human"),
        Group("Behaviour")]
    public float AlertRelayRatio = .5f;

    /// <summary>
    /// Becomes the duration of the behaviour's ScreamedTimer; the three durations below fill the
    /// alerted, fleeing and scared timers.
    /// </summary>
    [Min(0), Group("Behaviour")]
    public float ParalyseDuration = 4;

    [Group("Behaviour")]
    public float AlertDuration = 4;

    [Group("Behaviour")]
    public float FleeDuration = 4;

    [Group("Behaviour")]
    public float ScaredDuration = 4;

    [Group("Behaviour")]
    public bool Contaminable = true;

    [Group("Behaviour")]
    public bool GrabbedOnAttacked = true;

    [Group("Behaviour")]
    public bool ReportAlert = true;

    [Group("Behaviour")]
    public bool RelayAlertOverTime;

    [Group("Behaviour")]
    public bool AllowMultipleAttackers;

    [Group("Behaviour")]
    public bool IgnoreDamages;

    [Group("Behaviour")]
    public bool InvincibleOnAttack;

    [Group("Behaviour")]
    public bool ResistScream;

    [Group("Behaviour")]
    public bool FleeBeforeZombieExplode;


    [Group("Rage")]
    public bool AllowRage;

    [Group("Rage")]
    public bool FreezeOnRage = true;

    [Group("Rage")]
    public DamageType RageDamageType;

    [Group("Rage")]
    public float RageRefillTimer;

    /// <summary>
    /// Copied to the rage component only when AllowRage is set; with rage off, only the repulsion
    /// is cleared.
    /// </summary>
    [Min(1), Group("Rage")]
    public int RageRefillRate;

    [Group("Rage")]
    public bool RefillOnEnraged = true;

    [Min(1), Group("Rage")]
    public int RageHitCount;

    [Group("Rage")]
    public ExplosionAsset RageRepulsion;

    [Group("Vision")]
    public bool VisionFollowTarget;

    [Group("Vision")]
    public Range VisionAngleRange;

    [Group("Vision"), Range(0, 180)]
    public float AimFieldOfView = 70;

    [Group("Vision"), Range(0, 180)]
    public int AimRayCount = 3;

    [Group("Vision"), Range(0, 180)]
    public float AimDistance = 10;

    [Group("Vision")]
    public bool OverrideOnAim;


    [Group("Movements")]
    public bool RandomFlip;

    [Group("Movements")]
    public Range FlipTimeRange;

    /// <summary>
    /// SetMovements shifts this by the vertical gap between the character and its fall detector
    /// before passing it on.
    /// </summary>
    [Min(2), Group("Movements")]
    public float MaxFallHeight = 5;


    [Group("Death")]
    public CustomAssetObject RiseAsset;

    /// <summary>
    /// Defaults to the game-wide GameConf value and is handed to the behaviour as AdnGainOnDeath.
    /// </summary>
    [Group("Death")]
    public int AdnGain = GameConf.AdnGain;

    [Group("Death")]
    public Range TimeToRise;

    [Group("Death")]
    public bool RiseOnDeath = true;

    [Group("Death")]
    public bool RemoveCorpse;


    [Group("Attack")]
    public ReloadType ReloadType;

    [Min(0), Group("Attack")]
    public float ReloadTime = 1;

    [Group("Attack")]
    public float StaminaRefillTimer;

    [Min(1), Group("Attack")]
    public float AimStopTime = 1;

    [Group("Attack")]
    public bool DirectAim;

    [Min(0), Group("Attack")]
    public int MagazineSize;

    [Group("Attack")]
    public int RandomSeed;

    [Group("Attack")]
    public bool BlockOpponents;

    /// <summary>
    /// Passed together with BlockOpponents and the behaviour's break callback to the Stopper; the
    /// inspector range keeps it between 1 and 10.
    /// </summary>
    [Group("Attack"), Range(1, 10)]
    public int MaxOpponentsBlock;

    [Group("Attack")]
    public bool MoveTowardStaticTargets = true;

    [Group("Attack")]
    public bool RemoveTargetOnKill;


    [Group("Attachements")]
    public StringGameObjectDictionary Attachments;

    [Group("Thrower")]
    public PhysicObjectAsset[] ThrowableObjects;

    [Group("Explosions")]
    public ExplosionAsset[] ExplosionAssets;


    [Group("Renderer")]
    public Vector2 AlertIconOffset = new Vector2(0, 2.75f);


    [Group("Animations")]
    public Range WaitAnimTime;

    [Group("Sounds")]
    public Voice Voice;

    /// <summary>
    /// Needs the character's Behaviour to be a HumanBehaviour and both zones to use
    /// SphereDetection: the as casts yield null otherwise, and the first assignment through them
    /// throws.
    /// </summary>
    protected override void SetBehaviour(Character character)
    {
        base.SetBehaviour(character);

        HumanBehaviour behaviour = character.Behaviour as HumanBehaviour;
        SphereDetection dangerDetection = character.Components.DangerZone.Detection as SphereDetection;
        SphereDetection alertDetection = character.Components.AlertZone.Detection as SphereDetection;

        behaviour.ResistScream = ResistScream;
        behaviour.Attitude = Attitude;
        behaviour.RandomFlip = RandomFlip;
        behaviour.FlipTimeRange = FlipTimeRange;
        behaviour.IdleChangeTimeRange = WaitAnimTime;

        behaviour.ScreamedTimer.Duration = ParalyseDuration;
        behaviour.AlertedTimer.Duration = AlertDuration;
        behaviour.FleeingTimer.Duration = FleeDuration;
        behaviour.ScaredTimer.Duration = ScaredDuration;
        behaviour.IsContaminable = Contaminable;
        behaviour.AllowMultipleAttackers = AllowMultipleAttackers;
        behaviour.GrabbedOnAttacked = GrabbedOnAttacked;
        behaviour.IgnoreDamages = IgnoreDamages;
        behaviour.InvincibleOnAttack = InvincibleOnAttack;
        behaviour.FleeBeforeZombieExplode = FleeBeforeZombieExplode;
        behaviour.MoveTowardStaticTargets = MoveTowardStaticTargets;
        behaviour.VisionFollowTarget = VisionFollowTarget;

        behaviour.AlertReporter.IsActive = ReportAlert;
        // The Stopper is given behaviour.OnStopperBreak as its callback, so the behaviour is told
        // when a block breaks.
        behaviour.Stopper.Initialize(BlockOpponents,
                                     MaxOpponentsBlock,
                                     behaviour.OnStopperBreak);

        behaviour.RelayAlertOverTime = RelayAlertOverTime;
        dangerDetection.Radius = DangerRadius;
        alertDetection.Radius = AlertRadius;

        behaviour.AlertRelayRadius = AlertRelayRadius;
        behaviour.AlertRelayRatio = AlertRelayRatio;

        behaviour.AdnGainOnDeath = AdnGain;
        behaviour.RiseOnDeath = RiseOnDeath;

        behaviour.Patroller.Voice = Voice;

        // Disabling the component keeps the prefab's rage settings but clears Repulsion, so no
        // repulsion explosion stays attached.
        var rage = character.Components.Rage;
        rage.enabled = AllowRage;
        if (rage.enabled)
        {
            rage.FreezeOnRage = FreezeOnRage;
            rage.DamageType = RageDamageType;
            rage.RefillTimer = RageRefillTimer;
            rage.RefillRate = RageRefillRate;
            rage.RefillOnEnraged = RefillOnEnraged;
            rage.TargetHitCount = RageHitCount;
            rage.Repulsion = RageRepulsion;
        }
        else rage.Repulsion = null;


        var animation = behaviour.HumanAnimation;
        // The offset is local to the icon animator's parent, so it moves the alert icon relative
        // to the character, by default 2.75 units up.
        animation.IconAnimator.transform.localPosition = AlertIconOffset;
    }

    protected override void SetMovements(Character character)
    {
        base.SetMovements(character);
        var fallDamage = character.Components.FallDamage;
        // Example: MaxFallHeight 5, character at y 10 and detector at y 9.5 give 5 − 0.5 = 4.5,
        // the height as seen from the detector.
        fallDamage.SetFallHeight(MaxFallHeight
                                    - (character.transform.position.y - fallDamage.FallDetector.transform.position.y));
    }

    protected override void SetAttack(Character character)
    {
        base.SetAttack(character);
        var weapon = character.Components.Weapon;
        var behaviour = character.Behaviour as HumanBehaviour;
        // Needs a HumanBehaviour for the VisionFollowTarget branch below, which reads its laser
        // anchor.
        weapon.Attack.RandomSeed = RandomSeed;
        weapon.Attack.RemoveTargetOnKill = RemoveTargetOnKill;

        weapon.Attack.DirectAim = false;

        // StopAimingTime comes from AimStopTime, which has a minimum of 1.
        weapon.Attack.StopAimingTime = AimStopTime;
        weapon.Attack.AimRange = AimRange;

        weapon.ReloadType = ReloadType;
        weapon.ReloadTimer.Duration = ReloadTime;
        weapon.Attack.DirectAim = DirectAim;

        if (VisionFollowTarget)
        {
            weapon.Attack.AttackOrigin = behaviour.HumanAnimation.LaserAnchor;
            weapon.Attack.OverrideAimDirection = true;
        }

        // The stamina refill timer is set only for stamina reloading; other reload types leave it
        // as the prefab has it.
        if (weapon.ReloadType == ReloadType.Stamina)
            weapon.StaminaRefillTimer.Duration = StaminaRefillTimer;

        // A new magazine of MagazineSize is built, and Initialize runs once every weapon field
        // above is assigned.
        weapon.DefaultMag = new Magazine(MagazineSize);
        weapon.Initialize();

        // The thrower receives the same array reference, not a copy.
        character.Components.PhysicObjectThrower.PhysicObjects = ThrowableObjects;
    }
}
