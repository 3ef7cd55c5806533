/*
 * Runs the Chemist boss fight as a state machine over ChemistState and two phases. Start fills the
 * three health pools and enters Phase 1 after one second. Update then starts attacks from a cyclic
 * per-phase pattern whenever the boss is idle and its cooldown has run out. Shooting the eye
 * enough times pops it out, and vomit particles hitting it during an attack either expose the
 * heart (Phase 1) or force an inhale (Phase 2). Heart death ends Phase 1 and blocks attacks until
 * SetPhase(Phase2) is called, and OnDie stops everything. The dictionary and comparer types below
 * key the inspector tables by the boss enums.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Framework.Events;
using UnityEngine;

[SerializeInEditor("Boss Chemist Final", true)]
public sealed class ChemistBehaviour : BaseComponent
{
    [HideInInspector] [SerializeInEditor("On Phase 1 Ends")]
    public SignalSender OnEndPhase1;

    [HideInInspector] [SerializeInEditor("On Phase 2 Starts")]
    public SignalSender OnPhase2Start;

    [HideInInspector] [SerializeInEditor("On Die")]
    public SignalSender OnDeath;

    [HideInInspector] [SerializeInEditor("On Heart Damage 1")]
    public SignalSender OnHeartCheckpoint1;

    [HideInInspector] [SerializeInEditor("On Heart Damage 2")]
    public SignalSender OnHeartCheckpoint2;

    [HideInInspector] [SerializeInEditor("On Heart Damage 3")]
    public SignalSender OnHeartCheckpoint3;

    [HideInInspector] [SerializeInEditor("On Heart Damage 4")]
    public SignalSender OnHeartCheckpoint4;

    [HideInInspector] [SerializeInEditor("On Long Sweep Starts")]
    public SignalSender OnStartLongSweep;

    /// <summary>
    /// Phase 1 heart HP thresholds, tested from 1 to 4 in SendCheckPoint's else-if chain, so they
    /// are expected in descending order.
    /// </summary>
    [SerializeField] private float heartHpCheckPoint1 = 2000f;
    [SerializeField] private float heartHpCheckPoint2 = 1000f;
    [SerializeField] private float heartHpCheckPoint3 = 500f;
    [SerializeField] private float heartHpCheckPoint4 = 250f;

    [SerializeField] private ChemistAnimationController animation;
    [SerializeField] private Health health;
    [SerializeField] private Health heartHealth;
    [SerializeField] private Health eyeHealth;

    [SerializeField] private ChemistColliderIdentifier hitColliders;

    /// <summary>
    /// Per-phase divisor applied to charge and cooldown times; a value of 2 halves every timing in
    /// that phase.
    /// </summary>
    [SerializeField] private ChemistPhaseTimings phaseSpeed;
    /// <summary>
    /// Eye hits needed in each phase before the eye pops out.
    /// </summary>
    [SerializeField] private ChemistPhaseHit eyeHitRequired;
    [SerializeField] private ChemistAttackTimings chargeDurations;
    [SerializeField] private ChemistAttackTimings attackCooldowns;
    [SerializeField] private ChemistAttackType[] phase1AttackPattern;
    [SerializeField] private ChemistAttackType[] phase2AttackPattern;
    [SerializeField] private float hp;
    [SerializeField] private float heartHp;

    [SerializeField] private Range idleDurations;
    [SerializeField] private float inhaleDuration;
    [SerializeField] private Timer popEyeTimer;
    [SerializeField] private Timer openHeartTimer;

    /// <summary>
    /// Starts at -1, which matches no phase, so Update launches no attack until Start calls
    /// SetPhase.
    /// </summary>
    [ReadOnly] [SerializeField] private ChemistPhase phase = (ChemistPhase) (-1);
    [ReadOnly] [SerializeField] private ChemistState state;

    /// <summary>
    /// Starts at -1 so the first GetNextAttack returns element 0; SetPhase does not reset it, so
    /// Phase 2 continues from the next index if that index is valid there.
    /// </summary>
    private int attackIndex = -1;
    private int eyeHitCount = 0;
    private bool allowAttack = true;
    private bool eyeOut;
    private bool heartCheck1Reached;
    private bool heartCheck2Reached;
    private bool heartCheck3Reached;
    private bool heartCheck4Reached;

    private Timer idleTimer;
    private Timer lastAttackCooldown;
    private ChemistAttackType lastAttack;

    public ChemistPhase Phase
    {
        get { return phase; }
    }

    public bool IsHeartVisible { get; private set; }

    private float GetChargeDuration(ChemistAttackType brainAttackType)
    {
        // Example: a 3 s charge with phase speed 1.5 gives 2 s.
        return chargeDurations[brainAttackType] / phaseSpeed[phase];
    }

    private float GetAttackCooldown(ChemistAttackType brainAttackType)
    {
        return attackCooldowns[brainAttackType] / phaseSpeed[phase];
    }

    public bool HeartDead { get; private set; }

    private IEnumerator Start()
    {
        Idle();
        // Eye HP is pinned at the maximum here and again after every hit in OnEyeHit, so the eye
        // never dies and only counts hits.
        eyeHealth.SetHp(float.MaxValue, float.MaxValue);
        health.SetHp(hp, hp);
        heartHealth.SetHp(heartHp, heartHp);
        // The boss sits idle for this second before Phase 1 begins.
        yield return Wait.ForOneSecond;
        SetPhase(ChemistPhase.Phase1);
    }

    private void Update()
    {
        if (state == ChemistState.Idle)
            switch (phase)
            {
                case ChemistPhase.Phase1:
                    Attack();
                    break;
                case ChemistPhase.Phase2:
                    // Restores the Phase 2 collider layout on every idle frame before trying to
                    // attack.
                    SetCollider(ChemistCollider.Eye, true);
                    SetCollider(ChemistCollider.Teeth, true);
                    SetCollider(ChemistCollider.Heart, false);
                    Attack();
                    break;
            }

        // While the eye is out, a finished heart-open timer hides the heart and restarts the
        // pop-eye timer, and a finished pop-eye timer pulls the eye back in and returns to idle.
        // PhaseChange suspends both steps.
        if (eyeOut && state != ChemistState.PhaseChange)
        {
            if (openHeartTimer.IsComplete())
            {
                popEyeTimer.Start();
                IsHeartVisible = false;
            }

            if (popEyeTimer.IsComplete())
            {
                animation.PopEyeIn();
                Idle();
            }
        }
    }

    private ChemistAttackType GetNextAttack()
    {
        // An inhale is always followed by a long sweep, and the pattern index does not advance for
        // it.
        if (lastAttack == ChemistAttackType.Inhale)
        {
            return ChemistAttackType.LongSweep;
        }

        var pattern = phase == ChemistPhase.Phase1 ? phase1AttackPattern : phase2AttackPattern;
        // Cyclic walk: with a 3-entry pattern, index 2 advances to 3, which is invalid, so it
        // wraps to 0.
        ++attackIndex;
        if (!pattern.IsIndexValid(attackIndex))
            attackIndex = 0;

        return pattern[attackIndex];
    }

    public void SetCollider(ChemistCollider colliderType, bool enable)
    {
        hitColliders[colliderType].enabled = enable;
    }

    private void Idle()
    {
        // Dead is final: Idle, Attack and Inhale all return early once OnDie has run.
        if (state == ChemistState.Dead)
        {
            return;
        }

        // Every return to idle starts a fixed 3-second cooldown, which CanAttack waits for.
        lastAttackCooldown.Duration = 3f;
        lastAttackCooldown.Start();
        state = ChemistState.Idle;

        animation.Idle();
        idleTimer.Start(idleDurations.GetRandom());
    }

    public void OnEyeHit()
    {
        // Hits taken while the eye is already out are not counted.
        if (!eyeOut)
        {
            ++eyeHitCount;

            // Example: with 3 hits required, hits one and two play the hit animation, and the
            // third pops the eye out and clears the count.
            if (eyeHitCount >= eyeHitRequired[phase])
            {
                animation.PopEyeOut();
                popEyeTimer.Start();
                eyeOut = true;
                eyeHitCount = 0;
            }
            else animation.HitEye();
        }

        eyeHealth.SetHp(float.MaxValue, float.MaxValue);
    }

    private void Kill()
    {
        // OnDie does not read its parameters, so null is passed.
        OnDie(null);
    }

    public void OnParticleCollision(GameObject collision)
    {
        // Vomit only counts while the eye is out and an attack is running. Inactive then keeps
        // Update from starting new attacks.
        if (eyeOut && state == ChemistState.Attacking &&
            collision.HasAnyTags(Tag.Vomit))
        {
            state = ChemistState.Inactive;

            switch (phase)
            {
                case ChemistPhase.Phase1:
                    animation.InterruptStart();
                    // Phase 1: the heart stays exposed until openHeartTimer finishes, after which
                    // Update hides it and restarts the pop-eye timer.
                    openHeartTimer.Start();
                    IsHeartVisible = true;
                    break;
                case ChemistPhase.Phase2:
                    animation.CutEyeOut();
                    eyeOut = false;
                    // Phase 2: the eye is cut off and InterruptInhale is handed Inhale as its
                    // callback. After Inhale, the next attack is a long sweep.
                    StartCoroutine(animation.InterruptInhale(Inhale));
                    break;
            }

            // Stopping the pop-eye timer keeps Update from retracting the eye during the
            // interruption.
            popEyeTimer.Stop();
        }
    }

    public void OnDamage(Parameters parameters)
    {
    }

    public void OnHeartDamage()
    {
        animation.DamageHeart();
    }

    public void OnHeartDie()
    {
        // Heart death ends Phase 1. PhaseChange pauses eye-out handling in Update, every hit
        // collider is switched off, and attacks stay blocked until SetPhase(Phase2) sets
        // allowAttack again.
        HeartDead = true;
        state = ChemistState.PhaseChange;
        SetCollider(ChemistCollider.Eye, false);
        SetCollider(ChemistCollider.Teeth, false);
        SetCollider(ChemistCollider.Heart, false);
        SetCollider(ChemistCollider.HeartShell, false);
        animation.KillHeart();

        if (state == ChemistState.PhaseChange)
        {
            animation.PlayEndPhase1();
        }

        OnEndPhase1.Send();

        // SetPhase(Phase2) registers the body's health with the bar in place of the heart's.
        HealthBar.Instance.Unregister(heartHealth);

        allowAttack = false;
    }

    public void OnEyePopIn()
    {
        animation.InterruptStop();
        // Ends the interruption, returns to idle and makes the eye hittable again.
        Idle();
        SetCollider(ChemistCollider.Eye, true);
        eyeOut = false;
    }

    public void Inhale()
    {
        if (state == ChemistState.Dead)
        {
            return;
        }

        StartAttack(ChemistAttackType.Inhale);
        // Set after StartAttack, which leaves the state at Attacking. Because the state is no
        // longer Attacking, OnParticleCollision also ignores vomit during the inhale.
        state = ChemistState.Inhale;

        animation.SetAttackType(ChemistAttackType.Inhale);
        animation.ChargeAttack();
        lastAttackCooldown.Duration = GetAttackCooldown(ChemistAttackType.Inhale);
        lastAttack = ChemistAttackType.Inhale;
        animation.Inhale(inhaleDuration);
    }

    public void OnDie(Parameters parameters)
    {
        state = ChemistState.Dead;
        // Every collider in the table is disabled, whatever its key.
        foreach (var hitCollider in hitColliders.Values)
            hitCollider.enabled = false;
        animation.Die();
        OnDeath.Send();
    }

    public void SetPhase(ChemistPhase newPhase)
    {
        phase = newPhase;
        switch (phase)
        {
            case ChemistPhase.Phase1:
                // Phase 1 shows only the heart's health on the bar.
                HealthBar.Instance.Register(heartHealth);
                break;
            case ChemistPhase.Phase2:
                Idle();
                HealthBar.Instance.Register(health);
                SetCollider(ChemistCollider.Eye, true);
                SetCollider(ChemistCollider.Teeth, true);
                SetCollider(ChemistCollider.Heart, false);
                OnPhase2Start.Send();
                allowAttack = true;
                // Phase 2 opens with a long sweep straight away, bypassing CanAttack and the idle
                // cooldown.
                StartAttack(ChemistAttackType.LongSweep);
                break;
        }
    }

    private void Attack()
    {
        if (state == ChemistState.Dead)
        {
            return;
        }

        if (CanAttack())
        {
            var attackType = GetNextAttack();
            StartAttack(attackType);
        }
    }

    private void StartAttack(ChemistAttackType attackType)
    {
        // Heart checkpoints are evaluated only when an attack starts, not at the moment damage
        // lands.
        SendCheckPoint();

        state = ChemistState.Attacking;

        animation.SetAttackType(attackType);
        animation.ChargeAttack();
        var duration = GetChargeDuration(attackType);
        lastAttackCooldown.Duration = GetAttackCooldown(attackType);
        animation.Attack(duration);

        // This fires for patterned sweeps, for the sweep forced after an inhale and for the sweep
        // that opens Phase 2.
        if (attackType == ChemistAttackType.LongSweep)
        {
            OnStartLongSweep.Send();
        }

        lastAttack = attackType;
    }

    private void SendCheckPoint()
    {
        if (phase == ChemistPhase.Phase1)
        {
            // The else-if chain sends at most one checkpoint per call. With the default
            // thresholds, if heart HP falls from above 2000 to 400 between attacks, checkpoint 1
            // fires now, and checkpoints 2 and 3 fire on the next two attack starts.
            if (!heartCheck1Reached && heartHealth.Hp <= heartHpCheckPoint1)
            {
                heartCheck1Reached = true;
                OnHeartCheckpoint1.Send();
            }
            else if (!heartCheck2Reached && heartHealth.Hp <= heartHpCheckPoint2)
            {
                heartCheck2Reached = true;
                OnHeartCheckpoint2.Send();
            }
            else if (!heartCheck3Reached && heartHealth.Hp <= heartHpCheckPoint3)
            {
                heartCheck3Reached = true;
                OnHeartCheckpoint3.Send();
            }
            else if (!heartCheck4Reached && heartHealth.Hp <= heartHpCheckPoint4)
            {
                heartCheck4Reached = true;
                OnHeartCheckpoint4.Send();
            }
        }
    }

    public void StopAttack()
    {
        // Returns to idle, so CanAttack waits out the restarted cooldown before the next attack.
        Idle();
        lastAttackCooldown.Start();
    }

    private bool CanAttack()
    {
        return allowAttack &&
               lastAttackCooldown.IsComplete() &&
               state == ChemistState.Idle;
    }

    private void StopCurrentAction()
    {
        // Halts coroutines on both this component, including a running InterruptInhale, and the
        // animation controller.
        StopAllCoroutines();
        animation.StopAllCoroutines();
    }
}

[System.Serializable]
public class ChemistColliderIdentifier : UnityDictionary<ChemistCollider, Collider2D>
{
    protected override void OnDeserialize()
    {
        // The comparer is installed after each deserialization so that enum keys compare by value.
        SetComparer(ChemistColliderComparer.Instance);
    }
}

[System.Serializable]
public class ChemistPhaseTimings : UnityDictionary<ChemistPhase, float>
{
    protected override void OnDeserialize()
    {
        SetComparer(ChemistPhaseComparer.Instance);
    }
}

[System.Serializable]
public class ChemistPhaseHit : UnityDictionary<ChemistPhase, int>
{
    protected override void OnDeserialize()
    {
        SetComparer(ChemistPhaseComparer.Instance);
    }
}

[System.Serializable]
public class ChemistAttackTimings : UnityDictionary<ChemistAttackType, float>
{
    protected override void OnDeserialize()
    {
        SetComparer(ChemistAttackTypeComparer.Instance);
    }
}

/// <summary>
/// The shared instance is created on first access and reused. Equality and hash both come straight
/// from the enum's integer value.
/// </summary>
public class ChemistPhaseComparer : IEqualityComparer<ChemistPhase>
{
    private static ChemistPhaseComparer instance;

    public static ChemistPhaseComparer Instance
    {
        get { return instance ?? (instance = new ChemistPhaseComparer()); }
    }

    public bool Equals(ChemistPhase x, ChemistPhase y)
    {
        return x == y;
    }

    public int GetHashCode(ChemistPhase type)
    {
        return (int) type;
    }
}

/// <summary>
/// Same scheme as ChemistPhaseComparer, applied to attack types.
/// </summary>
public class ChemistAttackTypeComparer : IEqualityComparer<ChemistAttackType>
{
    private static ChemistAttackTypeComparer instance;

    public static ChemistAttackTypeComparer Instance
    {
        get { return instance ?? (instance = new ChemistAttackTypeComparer()); }
    }

    public bool Equals(ChemistAttackType x, ChemistAttackType y)
    {
        return x == y;
    }

    public int GetHashCode(ChemistAttackType type)
    {
        return (int) type;
    }
}

/// <summary>
/// Same scheme as ChemistPhaseComparer, applied to collider keys.
/// </summary>
public class ChemistColliderComparer : IEqualityComparer<ChemistCollider>
{
    private static ChemistColliderComparer instance;

    public static ChemistColliderComparer Instance
    {
        get { return instance ?? (instance = new ChemistColliderComparer()); }
    }

    public bool Equals(ChemistCollider x, ChemistCollider y)
    {
        return x == y;
    }

    public int GetHashCode(ChemistCollider type)
    {
        return (int) type;
    }
}
