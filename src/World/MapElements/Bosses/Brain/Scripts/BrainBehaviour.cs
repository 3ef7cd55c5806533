/*
 * Drives a boss that moves between idle, attacking, stunned and dead states, with its timings and
 * animation speed scaled by the current phase. Update picks an attack once the check timer is
 * complete, choosing from per-attack counters that the balcony and aisle signal receivers raise
 * and lower. Attack passes the charge time and fire speed to the animation controller, and
 * StopAttack ends the attack and decides what comes next. A cannon-layer collider striking a force
 * field goes through OnShieldHit and HitShield, which stun the brain, force a circular attack and
 * advance the phase; the following StopAttack then answers with a cannon attack on the side that
 * was hit. BeforeDamage, installed as the health validator, returns true only in Phase3, and
 * outside that phase an eye hit during an attack stuns the brain instead. The dictionary
 * subclasses and comparers at the end key the inspector-set timing and collider tables by enum
 * value.
 */
using System.Collections;
using System.Collections.Generic;
using Framework.Events;
using UnityEngine;

/// <summary>
/// Encapsulates the brain behaviour
/// </summary>
[SerializeInEditor("Boss Brain")]
public sealed class BrainBehaviour : BaseComponent
{
    /// <summary>
    /// OnInactivate and OnActivate bracket each stun, the phase-end signals come from UpdatePhase,
    /// the cannon signals from AttackCannon, the shield signals from HitShield and OnDeath from
    /// OnDie.
    /// </summary>
    [HideInInspector, SerializeInEditor]
    public SignalSender OnInactivate;
    [HideInInspector, SerializeInEditor]
    public SignalSender OnActivate;
    [HideInInspector, SerializeInEditor]
    public SignalSender OnEndPhase1;
    [HideInInspector, SerializeInEditor]
    public SignalSender OnEndPhase2;
    [HideInInspector, SerializeInEditor]
    public SignalSender OnAttackLeftCannon;
    [HideInInspector, SerializeInEditor]
    public SignalSender OnAttackRightCannon;
    [HideInInspector, SerializeInEditor]
    public SignalSender OnLeftShieldHit;
    [HideInInspector, SerializeInEditor]
    public SignalSender OnRightShieldHit;
    [HideInInspector, SerializeInEditor]
    public SignalSender OnDeath;

    [SerializeField]
    private BrainAnimationController animation;

    [SerializeField]
    private Health health;

    /// <summary>
    /// Lobe and shield colliders keyed by BrainCollider; they get the physics material in OnCreate,
    /// are toggled by UpdateCollider and are all disabled in OnDie.
    /// </summary>
    [SerializeField]
    private BrainColliderIdentifier hitBrainColliders;

    [SerializeField]
    private PhysicsMaterial2D physicMaterial;

    /// <summary>
    /// Per-phase multiplier: charge time and cooldown are divided by it, while attack speed, stun
    /// length and animation speed are multiplied by it.
    /// </summary>
    [SerializeField]
    private BrainPhaseTimings phaseSpeed;

    [SerializeField]
    private BrainAttackTimings chargeDurations;

    [SerializeField]
    private BrainAttackTimings attackCooldowns;
    
    [SerializeField]
    private BrainAttackTimings attackSpeed;

    /// <summary>
    /// Stun length used by InactiveDuration outside the Cutscene phase; cutsceneInactiveDuration is
    /// used in that phase.
    /// </summary>
    [SerializeField]
    private float inactiveDuration;

    [SerializeField]
    private float cutsceneInactiveDuration;

    /// <summary>
    /// When true, any Character whose collider touches the brain is killed with electricity damage.
    /// </summary>
    [SerializeField]
    private bool killOnCollide = true;

    [SerializeField]
    private DamageType damageType = DamageType.Plasma;

    /// <summary>
    /// Restarted by every Idle call; Update only looks for a new attack once it is complete.
    /// </summary>
    [SerializeField]
    private Timer checkAttack;

    [SerializeField]
    private Layer cannonLayer;

    /// <summary>
    /// Counts accepted cannon hits on the shields: the first moves to Phase2, and the second moves
    /// to Phase3 and disables the force field.
    /// </summary>
    private int forceFieldHitCount = 0;

    /// <summary>
    /// Its duration is set by each Attack but it is only started when StopAttack returns to idle;
    /// shield hits and cannon attacks stop it so that CanAttack passes at once.
    /// </summary>
    private Timer lastAttackCooldown;

    /// <summary>
    /// Net enter-minus-exit count per attack type, filled with zero for every enum value in
    /// OnCreate so that the indexer reads in ShouldAttack always find a key.
    /// </summary>
    private Dictionary<BrainAttackType, int> attackTypeCount = new Dictionary<BrainAttackType, int>(5);

    private BrainAttackType lastAttackType;

    [SerializeInEditor]
    private BrainState state;

    [SerializeInEditor]
    private BrainPhase phase;

    /// <summary>
    /// A value of -1 means no cannon reply is pending; HitShield sets it, StopAttack reads it and
    /// AttackCannon clears it again.
    /// </summary>
    private ShieldPosition lastShieldHit = (ShieldPosition)(-1);

    private readonly WaitForSeconds waitFewSeconds = new WaitForSeconds(1.75f);

    /// <summary>
    /// One-slot buffer for GetContacts, shared by all instances; only the first contact point is
    /// used to place the impact effect.
    /// </summary>
    private static readonly ContactPoint2D[] Contacts = new ContactPoint2D[1];

    /// <summary>
    /// Set by HitShield so that both fields ignore cannon hits until a cannon attack ends in
    /// StopAttack or a Stun begins.
    /// </summary>
    private bool preventShieldHit;

    /// <summary>
    /// Faster phases shorten the charge: a charge of 1.5 with a phase speed of 2 gives 0.75
    /// seconds.
    /// </summary>
    float GetChargeDuration(BrainAttackType brainAttackType)
    {
        return this.chargeDurations[brainAttackType] / this.phaseSpeed[phase];
    }

    float GetAttackCooldown(BrainAttackType brainAttackType)
    {
        return this.attackCooldowns[brainAttackType] / (this.phaseSpeed[phase]);
    }

    /// <summary>
    /// Multiplied rather than divided: a base speed of 1 in a phase with speed 2 fires at 2.
    /// </summary>
    float GetAttackSpeed(BrainAttackType brainAttackType)
    {
        return this.attackSpeed[brainAttackType] * this.phaseSpeed[phase];
    }

    /// <summary>
    /// Example: with inactiveDuration 3 and phase speed 2, the stun lasts 6 seconds.
    /// </summary>
    float InactiveDuration
    {
        get
        {
            return Phase == BrainPhase.Cutscene ? this.cutsceneInactiveDuration * this.phaseSpeed[phase] : this.inactiveDuration * this.phaseSpeed[phase];
        }
    }

    public float PhaseSpeed
    {
        get
        {
            return this.phaseSpeed[phase];
        }
    }

    public BrainState State { get { return state; } }

    /// <summary>
    /// The brain phase.
    /// </summary>
    public BrainPhase Phase { get { return phase; } }

    protected override void OnCreate()
    {
        // Every damage attempt passes through BeforeDamage first, which blocks it outside Phase3.
        health.ValidateDamage = BeforeDamage;

        foreach (var collider in hitBrainColliders.Values)
            collider.sharedMaterial = physicMaterial;

        foreach (var attackType in (BrainAttackType[])System.Enum.GetValues(typeof(BrainAttackType)))
            this.attackTypeCount.Add(attackType, 0);
    }

    private void Start()
    {
        // The phase is set before Idle so that animation speed and music are ready; lastAttackType
        // of -1 matches no attack, so the first alternating pick in ShouldAttack starts on the
        // left.
        SetPhase(BrainPhase.Phase1);
        lastAttackType = (BrainAttackType)(-1);
        Idle();
    }

    /// <summary>
    /// Event for allowing the animator to move from Idle into Attack states.
    /// </summary>
    private void Idle()
    {
        // Keeps the Dead state from being overwritten when a stun coroutine or StopAttack calls
        // Idle after death.
        if (state == BrainState.Dead)
        {
            return;
        }

        checkAttack.Start();
        state = BrainState.Idle;
    }

    /// <summary>
    /// Only while attacking: any collider with a Health component in its children is killed with
    /// the configured damage type.
    /// </summary>
    public void OnTriggerEnter2D(Collider2D collision)
    {
        Health health;
        if ((state == BrainState.Attacking) && collision.GetComponentInChildren(out health))
            health.Kill(transform, damageType);
    }

    public void OnCollisionEnter2D(Collision2D collision)
    {
        Character enemy;
        if (killOnCollide && collision.gameObject.GetComponent(out enemy))
            enemy.Components.Health.Kill(transform, DamageType.Electricity);
    }

    /// <summary>
    /// Event for dealing damage if the collider is valid.
    /// </summary>
    public bool OnShieldHit(Collision2D collision, ShieldPosition position, bool hit)
    {
        // Only cannon-layer colliders can break the shield; any other collision is handled as
        // plain body contact.
        if ((collision.collider != null) && (collision.collider.gameObject.layer == cannonLayer.ToLayer()))
        {
            // hit is true only for the collision that comes right after one this method accepted
            // for the same field, because the field stores each return value.
            if (!hit && !preventShieldHit)
            {
                // Without a contact point there is nowhere to show the impact, so the hit is
                // refused and the field stays hittable.
                if (collision.GetContacts(Contacts) == 0)
                    return false;
                // Running coroutines are stopped before HitShield is started, so HitShield itself
                // is not cancelled by this call.
                StopCurrentAction();
                this.animation.HitForceFieldImpact(Contacts[0].point);
                StartCoroutine(HitShield(position));
                return true;
            }
        }
        else
            OnCollisionEnter2D(collision);

        return false;
    }

    /// <summary>
    /// Stuns the brain, records the hit side, waits 1.75 seconds, then forces a circular attack and
    /// advances the phase by hit count.
    /// </summary>
    private IEnumerator HitShield(ShieldPosition position)
    {
        preventShieldHit = true;
        // If an eye hit has already stunned the brain, the signal and stun animation are not
        // started a second time.
        if (state != BrainState.Inactive)
        {
            state = BrainState.Inactive;
            OnInactivate.Send();
            StartCoroutine(animation.Stun(1.75f));
        }

        // Invincibility lasts until the next StopAttack clears it.
        health.SetInvincible(true);
        this.forceFieldHitCount++;
        this.lastShieldHit = position;
        lastAttackCooldown.Stop();

        if (this.forceFieldHitCount >= 2)
            this.animation.DisableForceField();

        var shield = lastShieldHit;
        if (shield != ShieldPosition.Left)
        {
            if (shield == ShieldPosition.Right)
                OnRightShieldHit.Send();
        }
        else
            OnLeftShieldHit.Send();

        // The wait matches the 1.75 second stun animation started above.
        yield return waitFewSeconds;

        OnActivate.Send();
        // Forced because the state is still Inactive, which would make CanAttack fail.
        Attack(BrainAttackType.CircularAttack, true);

        // The phase changes after the circular attack has started, so its timings use the old
        // phase; when that attack ends, UpdatePhase sees the new phase, for example Phase2 after
        // the first hit, and sends OnEndPhase1.
        switch(forceFieldHitCount)
        {
            case 1:
                this.SetPhase(BrainPhase.Phase2);
                break;
            case 2:
                this.SetPhase(BrainPhase.Phase3);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Returns whether damage may be applied: true only in Phase3; in earlier phases an eye hit
    /// during an attack flashes the eye and stuns the brain, but damage is still refused.
    /// </summary>
    public bool BeforeDamage(Parameters parameters)
    {
        if (phase != BrainPhase.Phase3)
        {
            // Only the eye reacts to hits while attacking
            if (state == BrainState.Attacking && parameters.ContainsKey("Id"))
            {
                var spriteId = parameters.GetValue<string>("Id");

                if (spriteId == "eye")
                {
                    this.animation.HitSprite(spriteId, false);
                    this.HitEye();
                }
            }

            return false;
        }

        return true;
    }

    public void HitEye()
    {
        StopCurrentAction();
        StartCoroutine(Stun());
    }

    /// <summary>
    /// Flashes the sprite named by the Id parameter, or every sprite when no Id is given.
    /// </summary>
    public void OnDamage(Parameters parameters)
    {
        if (parameters.ContainsKey("Id"))
            this.animation.HitSprite(parameters.GetValue<string>("Id"), true);
        else
            this.animation.HitAllSprites();         
    }

    /// <summary>
    /// Colliders are disabled so nothing can trigger further hits or kills after death.
    /// </summary>
    public void OnDie(Parameters parameters)
    {
        state = BrainState.Dead;

        foreach (var collider in hitBrainColliders.Values)
            collider.enabled = false;

        animation.Die();
        OnDeath.Send();
    }

    public void Update()
    {
        // Can we attack?
        if (state != BrainState.Dead && state != BrainState.Attacking && checkAttack.IsComplete())
        {
            BrainAttackType attackType;

            // The order sets priority: top attacks first, then full sweeps, then sweeps; only the
            // top pair may repeat the last attack.
            if (ShouldAttack(BrainAttackType.AttackLeftTop, BrainAttackType.AttackRightTop, allowSameAttack: true, attackType: out attackType))
                Attack(attackType);
            else if (ShouldAttack(BrainAttackType.FullLeftSweep, BrainAttackType.FullRightSweep, allowSameAttack: false, attackType: out attackType))
                Attack(attackType);
            else if (ShouldAttack(BrainAttackType.LeftSweep, BrainAttackType.RightSweep, allowSameAttack: false, attackType: out attackType))
                Attack(attackType);
        }
    }

    /// <summary>
    /// Phase1, Phase2 and Cutscene enable the shields and disable the lobes; Phase3 leaves the
    /// colliders as they are until UpdatePhase enables the lobes after the circular attack.
    /// </summary>
    public void SetPhase(BrainPhase newPhase)
    {
        phase = newPhase;
        animation.SpeedMutliplier = phaseSpeed[phase];

        switch(phase)
        {
            case BrainPhase.Phase1:
            case BrainPhase.Cutscene:
                ComponentSingleton<MusicPlayer>.Instance.SetBrainBeat(1);
                UpdateCollider(false, true);
                break;
            case BrainPhase.Phase2:
                ComponentSingleton<MusicPlayer>.Instance.SetBrainBeat(2);
                UpdateCollider(false, true);
                break;
            case BrainPhase.Phase3:
                ComponentSingleton<MusicPlayer>.Instance.SetBrainBeat(3);
                break;
        }
    }

    /// <summary>
    /// Updates the phase to the next one if the last attack was the circular one
    /// </summary>
    private void UpdatePhase()
    {
        // Only the end of the forced circular attack from HitShield reports a phase end; Phase3
        // also swaps the shields for the lobes.
        if (lastAttackType == BrainAttackType.CircularAttack)
        {
            var phase = this.phase;
            if (phase == BrainPhase.Phase2)
                OnEndPhase1.Send();
            else if (phase == BrainPhase.Phase3)
            {
                UpdateCollider(true, false);
                OnEndPhase2.Send();
            }
        }
    }

    private void UpdateCollider(bool lobes, bool shields)
    {
        hitBrainColliders[BrainCollider.LeftLobe].enabled = lobes;
        hitBrainColliders[BrainCollider.RightLobe].enabled = lobes;
        hitBrainColliders[BrainCollider.LeftShield].enabled = shields;
        hitBrainColliders[BrainCollider.RightShield].enabled = shields;
    }

    /// <summary>
    /// force skips CanAttack, meaning both the Idle and cooldown checks, but a dead brain still
    /// never attacks.
    /// </summary>
    private void Attack(BrainAttackType brainAttackType, bool force = false)
    {
        if (state == BrainState.Dead)
            return;

        if (force || CanAttack(brainAttackType))
        {
            state = BrainState.Attacking;
            animation.SetAttackType(brainAttackType);
            animation.ChargeAttack();

            var chargeDuration = this.GetChargeDuration(brainAttackType);

            // The cooldown is only stored here and is started later, when StopAttack returns to
            // idle.
            lastAttackCooldown.Duration = this.GetAttackCooldown(brainAttackType);

            var attackSpeed = this.GetAttackSpeed(brainAttackType);

            animation.Fire(chargeDuration, attackSpeed);
            lastAttackType = brainAttackType;
        }
    }

    /// <summary>
    /// Check the cooldown before attacking
    /// </summary>
    private bool CanAttack(BrainAttackType brainAttackType)
    {
        // The attack type is not consulted; the brain only has to be Idle with the cooldown
        // complete or stopped.
        return lastAttackCooldown.IsCompleteOrStopped() && state == BrainState.Idle;
    }

    /// <summary>
    /// Returns false when both counts are zero or less. Otherwise, if repeats are allowed, it picks
    /// the side with the higher count, and ties go left: left 2 and right 1 gives left. If repeats
    /// are not allowed, it takes the side opposite the last attack, falling back to the other side
    /// when that count is zero or less: after a left attack with right count 0, left is picked
    /// again.
    /// </summary>
    private bool ShouldAttack(BrainAttackType attackLeft, BrainAttackType attackRight, bool allowSameAttack, out BrainAttackType attackType)
    {
        int atkLeftCount = attackTypeCount[attackLeft];
        int atkRightCount = attackTypeCount[attackRight];

        if(atkLeftCount > 0 || atkRightCount > 0)
        {
            attackType = atkLeftCount >= atkRightCount ? attackLeft : attackRight;

            if (!allowSameAttack)
            {
                attackType = lastAttackType == attackLeft ? attackRight : attackLeft;

                if (attackType == attackLeft && atkLeftCount <= 0)
                    attackType = attackRight;
                else if (attackType == attackRight && atkRightCount <= 0)
                    attackType = attackLeft;
            }

            return true;
        }

        // Filler value for the out parameter; Update does not use it when the result is false.
        attackType = BrainAttackType.AttackLeftTop;
        return false;
    }

    public void StopAttack()
    {
        // The end of a cannon attack reopens the shields to cannon hits.
        if (lastAttackType == BrainAttackType.AttackLeftCannon || lastAttackType == BrainAttackType.AttackRightCannon)
            this.preventShieldHit = false;

        health.SetInvincible(false);

        UpdatePhase();

        // With no pending shield hit, the brain goes idle and starts the cooldown; otherwise it
        // replies with a cannon attack.
        if((int)lastShieldHit < 0)
        {
            Idle();
            lastAttackCooldown.Start();
        }
        else
            AttackCannon();
    }

    /// <summary>
    /// Idle is called and the cooldown stopped first, so that the non-forced Attack passes
    /// CanAttack. Any side other than Left fires the right cannon.
    /// </summary>
    private void AttackCannon()
    {
        Idle();
        lastAttackCooldown.Stop();
        if (lastShieldHit == ShieldPosition.Left)
        {
            Attack(BrainAttackType.AttackLeftCannon, false);
            OnAttackLeftCannon.Send();
        }
        else
        {
            Attack(BrainAttackType.AttackRightCannon, false);
            OnAttackRightCannon.Send();
        }
        lastShieldHit = (ShieldPosition)(-1);
    }

    /// <summary>
    /// Stuns for InactiveDuration, waits for the stun animation to finish, then reactivates and
    /// returns to idle; a dead brain returns at once.
    /// </summary>
    public IEnumerator Stun()
    {
        if (state == BrainState.Dead)
            yield break;

        preventShieldHit = false;
        state = BrainState.Inactive;
        OnInactivate.Send();
        yield return StartCoroutine(animation.Stun(InactiveDuration));
        OnActivate.Send();
        Idle();
    }

    /// <summary>
    /// Counts are not clamped, so an exit without a matching enter leaves a negative count, which
    /// ShouldAttack treats like zero.
    /// </summary>
    private void Trigger(BrainAttackType brainAttackType, int count)
    {
        this.attackTypeCount[brainAttackType] += count;
    }

    /// <summary>
    /// Stops every coroutine on this component, including a running HitShield or Stun, and every
    /// coroutine on the animation controller.
    /// </summary>
    private void StopCurrentAction()
    {
        StopAllCoroutines();
        animation.StopAllCoroutines();
    }

    [SignalReceiver]
    public void SetCutscenePhase()
    {
        SetPhase(BrainPhase.Cutscene);
    }

    [SignalReceiver]
    public void EnterLeftBalcony()
    {
        Trigger(BrainAttackType.AttackLeftTop, 1);
    }

    [SignalReceiver]
    public void ExitLeftBalcony()
    {
        Trigger(BrainAttackType.AttackLeftTop, -1);
    }

    [SignalReceiver]
    public void EnterRightBalcony()
    {
        Trigger(BrainAttackType.AttackRightTop, 1);
    }

    [SignalReceiver]
    public void ExitRightBalcony()
    {
        Trigger(BrainAttackType.AttackRightTop, -1);
    }

    /// <summary>
    /// Before Phase3 this counts the short sweep and clears the full sweep count; in Phase3 it does
    /// the reverse, so only one sweep kind on this side can be picked.
    /// </summary>
    [SignalReceiver]
    public void EnterLeftAisle()
    {
        if (this.Phase != BrainPhase.Phase3)
        {
            this.Trigger(BrainAttackType.LeftSweep, 1);
            this.attackTypeCount[BrainAttackType.FullLeftSweep] = 0;
        }
        else
        { 
            this.Trigger(BrainAttackType.FullLeftSweep, 1);
            this.attackTypeCount[BrainAttackType.LeftSweep] = 0;
        }
    }

    [SignalReceiver]
    public void ExitLeftAisle()
    {
        if (this.Phase != BrainPhase.Phase3)
        {
            this.Trigger(BrainAttackType.LeftSweep, -1);
        }
        else
        { 
            this.Trigger(BrainAttackType.FullLeftSweep, -1);
            this.attackTypeCount[BrainAttackType.LeftSweep] = 0;
        }
    }

    [SignalReceiver]
    public void EnterRightAisle()
    {
        if (this.Phase != BrainPhase.Phase3)
        {
            this.Trigger(BrainAttackType.RightSweep, 1);
        }
        else
        {
            this.Trigger(BrainAttackType.FullRightSweep, 1);
            this.attackTypeCount[BrainAttackType.RightSweep] = 0;
        }
    }

    [SignalReceiver]
    public void ExitRightAisle()
    {
        if (this.Phase != BrainPhase.Phase3)
        {
            this.Trigger(BrainAttackType.RightSweep, -1);
        }
        else
        {
            this.Trigger(BrainAttackType.FullRightSweep, -1);
            this.attackTypeCount[BrainAttackType.RightSweep] = 0;
        }
    }
}

[System.Serializable]
public class SpriteIdentifier : UnityDictionary<string, tk2dBaseSprite>
{
    protected override void OnDeserialize()
    {
    }
}

/// <summary>
/// The enum comparer is reinstalled after each deserialization.
/// </summary>
[System.Serializable]
public class BrainColliderIdentifier : UnityDictionary<BrainCollider, Collider2D>
{
    protected override void OnDeserialize()
    {
        SetComparer(BrainColliderComparer.Instance);
    }
}

[System.Serializable]
public class BrainPhaseTimings : UnityDictionary<BrainPhase, float>
{
    protected override void OnDeserialize()
    {
        SetComparer(BrainPhaseComparer.Instance);
    }
}

[System.Serializable]
public class BrainAttackTimings : UnityDictionary<BrainAttackType, float>
{
    protected override void OnDeserialize()
    {
        SetComparer(BrainAttackTypeComparer.Instance);
    }
}

/// <summary>
/// Compares phases by value and hashes them by their integer value; one shared instance is created
/// the first time it is needed.
/// </summary>
public class BrainPhaseComparer : IEqualityComparer<BrainPhase>
{
    private static BrainPhaseComparer instance;

    public static BrainPhaseComparer Instance
    {
        get { return instance ?? (instance = new BrainPhaseComparer()); }
    }

    public bool Equals(BrainPhase x, BrainPhase y)
    {
        return x == y;
    }

    public int GetHashCode(BrainPhase type)
    {
        return (int)type;
    }
}

public class BrainAttackTypeComparer : IEqualityComparer<BrainAttackType>
{
    private static BrainAttackTypeComparer instance;

    public static BrainAttackTypeComparer Instance
    {
        get { return instance ?? (instance = new BrainAttackTypeComparer()); }
    }

    public bool Equals(BrainAttackType x, BrainAttackType y)
    {
        return x == y;
    }

    public int GetHashCode(BrainAttackType type)
    {
        return (int)type;
    }
}

public class BrainColliderComparer : IEqualityComparer<BrainCollider>
{
    private static BrainColliderComparer instance;

    public static BrainColliderComparer Instance
    {
        get { return instance ?? (instance = new BrainColliderComparer()); }
    }

    public bool Equals(BrainCollider x, BrainCollider y)
    {
        return x == y;
    }

    public int GetHashCode(BrainCollider type)
    {
        return (int)type;
    }
}
