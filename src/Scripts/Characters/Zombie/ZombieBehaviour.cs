/*
 * Drives a zombie character's reactions to vision, danger, damage, falls, walls and attacks, and
 * plays out the mutation effects it can receive: run, explode, sacrifice, scream, jump and spit.
 * Engine and owner callbacks call into it and it moves state through the shared Mover, Attacker,
 * Mutation and Health components; Update and FixedUpdate poll timers and the current mutation
 * effect to end timed phases. A zombie can start static, asleep until woken by a seen enemy,
 * damage or a WakeUp signal, and is tracked in the end-game remaining-zombies condition. A nested
 * reset class captures spawn-time values so a pooled zombie can be restored when despawned.
 */
using System;
using UnityEngine;

[SerializeInEditor(header: "Behaviour")]
[DisallowMultipleComponent]
[RequireComponent(typeof(ZombieAnimationController))]
public class ZombieBehaviour : CharacterBehaviour
{
    /// <summary>
    /// Started by StopOnDamage; UpdateAttackedState waits for it to complete before the zombie
    /// stops reeling and resumes moving.
    /// </summary>
    [NonSerialized] public Timer DamagedTimer;
    [NonSerialized] protected SpitMutation SpitMutation;
    public bool GrabTargetOnAttack;
    /// <summary>
    /// Only ResetZombieBehaviour sets this here, to 0; HandleTarget and ShouldAttackSprint read it
    /// as a distance from the attack origin or from the zombie's position.
    /// </summary>
    [NonSerialized] public float DefaultAttackRange;
    /// <summary>
    /// Captured in SetStatic before the layer may switch to InvisibleLayer, so OnWakeUp can put the
    /// object back on its layer.
    /// </summary>
    protected int DefaultLayer;
    
    /// <summary>
    /// Runs for the runner mutation's Duration; once complete, UpdateRunning latches runTimeout and
    /// starts slowing the zombie down.
    /// </summary>
    protected Timer RunTimer;
    protected Timer ScreamTimer;
    /// <summary>
    /// Started for 0.3 seconds when charging at a target tagged IgnoreAttack; Update cancels the
    /// charge once it completes with the target no longer in front.
    /// </summary>
    private Timer chargeTimer;
    /// <summary>
    /// Started for 1 second when the runner effect begins; CanStartRunning reports false until it
    /// completes or is stopped.
    /// </summary>
    private Timer startRunTimer;
    
    private static readonly int InvisibleLayer = Layer.IgnoreCharacters.ToLayer();
    private static readonly int HumanLayerMask = Layer.Human.ToLayer();
    private static readonly int WorldEnemyLayerMask = Layer.WorldEnemy.ToLayer();
    [SerializeInEditor(header: "Glow")] public bool Glow { get; private set; }
    [SerializeInEditor(header: "Static")] public bool IsStatic { get; private set; }
    [SerializeInEditor(header: "Ignore Close Humans")] public bool IgnoreCloseHumans { get; private set; }
    /// <summary>
    /// When true, a zombie woken by another zombie takes that waker's facing instead of keeping its
    /// own.
    /// </summary>
    [SerializeInEditor(header: "Follow Waker")] private bool followWaker = true;
    /// <summary>
    /// When false, SetStatic moves the zombie to InvisibleLayer, hides it from attackers and
    /// freezes its Mover until woken.
    /// </summary>
    [SerializeInEditor(header: "Visible When Static")] protected bool StaticVisible = true;
    
    /// <summary>
    /// Latched true the first time RunTimer completes, and cleared only by StopRunning or a reset,
    /// so the timer is not re-polled after timing out.
    /// </summary>
    private bool runTimeout;
    /// <summary>
    /// Keeps ApplySpitEffect from overwriting BeforeSpitOrientation on repeated spits;
    /// OnSpeedChange clears it once the Mover is no longer standing.
    /// </summary>
    private bool alreadySpitting;
    /// <summary>
    /// DNA granted in OnDie when a sacrificing zombie dies from Sacrifice damage; zeroed when the
    /// sacrifice is interrupted.
    /// </summary>
    private int sacrificeDnaReward;
    
    private Character sprintAttackTarget;
    /// <summary>
    /// Last known position of the sprint-attack target; kept after the target becomes invalid so
    /// the lunge finishes at that spot.
    /// </summary>
    private Vector3? sprintAttackPos;
    public bool SprintAttack;
    protected Vector3 BeforeSpitOrientation;

    public Trigger StaticTrigger => Character.Components.StaticTrigger;
    public PointLightSettings Light => Character.Components.Light;
    public CharacterHighlight Highlight => Character.Components.Highlight;
    public ZombieAnimationController ZombieAnimation { get; protected set; }
    public ZombieAsset SharedAsset { get; private set; }
    public bool Decelerating { get; protected set; }
    protected SpitMenu SpitMenu;
    
    public override void Initialize()
    {
        // Skips setup entirely when the behaviour cannot execute; SharedAsset then stays null.
        if (!CanExecute)
            return;
        
        base.Initialize();
        // The as-cast leaves SharedAsset null when the asset is not a ZombieAsset.
        SharedAsset = Asset.Asset as ZombieAsset;
    }

    public override void OnGameObjectDeserialized()
    {
        base.OnGameObjectDeserialized();
        
        if (enabled && CanExecute)
        {
            if (IsStatic)
            {
                // For a static zombie, picks which behaviour goes static based on the start
                // mutation. None makes this zombie static and ends the loop at once. Tank and
                // Climber skip behaviours of the wrong type with continue and stop at the first
                // match; a Climber already static is skipped too. Any other start mutation value
                // falls out of the switch and ends the loop after the first item. An empty
                // MutationBehaviours list makes nothing static.
                foreach (CharacterBehaviour mutationBehaviour in Character.MutationBehaviours)
                {
                    switch (Mutation.StartMutation)
                    {
                        case global::StartMutation.None:
                            SetStatic();
                            break;
                        case global::StartMutation.Tank:
                        {
                            if (mutationBehaviour is TankBehaviour tankBehaviour)
                            {
                                tankBehaviour.SetStatic();
                                break;
                            }

                            continue;
                        }
                        case global::StartMutation.Climber:
                        {
                            if (mutationBehaviour is ClimberBehaviour tankBehaviour && !tankBehaviour.IsStatic)
                            {
                                tankBehaviour.SetStatic();
                                break;
                            }
                            
                            continue;
                        }
                    }
                    
                    break;
                }
            }
            else
            {
                // Static zombies are counted through AddStatic in SetStatic instead; only awake
                // ones are added here.
                EndGameCondition.Instance.ZombiesRemainingCondition.Add(gameObject);
            }
            
            if (Glow)
            {
                Light.SetActive(true);
                Light.SpawnLight();
            }
        }
    }

    protected override void OnCreate()
    {
        base.OnCreate();
        ZombieAnimation = AnimationController as ZombieAnimationController;
    }

    private void OnSpawned()
    {
        // Undoes a freeze left from before spawning.
        Freeze(false);

        // Calls OnVisible directly when the renderer is already visible at spawn, so the zombie
        // joins the ambient sound count right away.
        if (AnimationController.Animator.Renderer.isVisible)
            OnVisible();
    }

    public override void OnSpawn(Parameters param = null)
    {
        EndGameCondition.Instance.ZombiesRemainingCondition.Add(gameObject);
        base.OnSpawn(param);
    }

    public override void InitializeDefaultSpeed()
    {
        if (Mover != null)
            DefaultSpeed = MoveSpeed.Walk;
    }

    private void FixedUpdate()
    {
        // The sprint-attack lunge moves the body with Body.MovePosition, so it runs in the physics
        // step rather than in Update.
        if (Mutation.EffectType is MutationType.Run)
            MoveSprintAttack();
        
        // While slowing down after a run, eases the Mover toward walking and calls StopRunning
        // when it gets there.
        if (Decelerating)
            Mover.DecelerateTo(MoveSpeed.Walk, 6, StopRunning);
    }

    private void Update()
    {
        // Handles the behaviour state first, then the timed part of the current mutation effect.
        switch (State)
        {
            case BehaviourState.Charging:
            {
                // Cancels a charge either when the charge timer never started and the target was
                // lost, or when the 0.3 second timer has run out and the target is no longer in
                // front.
                if ((!chargeTimer.Started && !Attacker.HasTarget()) ||
                    (chargeTimer.IsComplete() && !Attacker.IsInFront(Attacker.Target)))
                {
                    CancelCharge();
                }
                
                break;
            }
            case BehaviourState.Attacked:
                UpdateAttackedState();
                break;
        }

        switch (Mutation.EffectType)
        {
            case MutationType.Run:
                UpdateRunning();
                break;
            case MutationType.Scream:
                UpdateScreaming();
                break;
        }
    }
    
    /// <summary>
    /// Drops back to idle and resumes walking in the default direction; breakable targets stay
    /// targeted so the zombie keeps attacking obstacles.
    /// </summary>
    private void CancelCharge()
    {
        SetIdle();
        Mover.Move(DefaultSpeed, false);
        if (Attacker.HasTarget() && !Attacker.Target.GetTags().HasAny(Tag.Breakable))
            Attacker.RemoveTarget();
    }

    public override void SetIdle()
    {
        base.SetIdle();
        // Stopping chargeTimer here means any return to idle also ends a pending charge.
        chargeTimer.Stop();
    }

    /// <summary>
    /// Runs each frame while in the Attacked state set by StopOnDamage.
    /// </summary>
    private void UpdateAttackedState()
    {
        // A frozen zombie, or a screamer whose damage timer is running, cancels the reeling timer;
        // since the timer then reads as stopped, the state stays Attacked until something else
        // changes it.
        if (Frozen || 
            (Mutation.EffectType == MutationType.Scream && DamagedTimer.Started))
        {
            DamagedTimer.Stop();
            return;
        }
        
        // After reeling, a grounded zombie turns on whoever hit it; with no assailant it just
        // resumes moving if it is set to move on start.
        if (DamagedTimer.IsComplete())
        {
            if (Assailant != null)
            {
                if (Mover.IsGrounded)
                    Mover.MoveToward(Assailant.transform.position, DefaultSpeed);
            }
            else if(Mover.MoveOnStart)
            {
                Mover.Move(DefaultSpeed, false);
            }
            
            DamagedTimer.Stop();
            Assailant = null;
            State = BehaviourState.Idle;
        }
    }

    public override void OnScared() {}

    /// <summary>
    /// Turns vision, danger detection, climbing and attacking on or off together; SensesEnabled is
    /// read by OnTargetLost.
    /// </summary>
    public override void EnableSenses(bool state)
    {
        SensesEnabled = state;
        Climber.Enable(state);
        Attacker.enabled = state;
        Vision.SetActive(state);
        DangerZone.SetActive(state);
    }

    /// <summary>
    /// Static zombies are never added to or removed from the ambient zombie sound count.
    /// </summary>
    public void OnVisible()
    {
        if (!IsStatic)
            ComponentSingleton<GameSoundManager>.Instance.AddZombieToAmbient();
    }

    public void OnInvisible()
    {
        if (!IsStatic)
            ComponentSingleton<GameSoundManager>.Instance.RemoveZombieFromAmbient();
    }

    public override void OnScreamStart(Vector3 screamPosition) {}
    public override void OnScreamEnd() {}
    public override void OnDirectionChange() {}

    public override void OnSpeedChange()
    {
        // Any speed change makes the zombie targetable again, undoing IgnoredByAttacker(true) from
        // an invisible static zombie or other paths.
        IgnoredByAttacker(false);

        if (Mover.State != MoveableState.Stand)
            alreadySpitting = false;
    }

    public override void OnImminentFall() {}
    public override void OnInteractNearby(GameObject interact) {}
    public override void Select() {}
    public override void DeSelect() {}

    public override void Mutate(CharacterMutation mutation)
    {
        // Mutations the component rejects leave the current action running.
        if (!Mutation.CanUseMutation(mutation))
            return;
        
        StopCurrentAction();
        // Blocker-applied mutations go through Mutate with the second argument false, while player
        // mutations pass true, true.
        Mutation.Mutate(mutation, true, true);
    }

    public override void ApplyMutationFromBlocker(CharacterMutation mutation)
    {
        StopCurrentAction();
        Mutation.Mutate(mutation, false);
    }

    /// <summary>
    /// Freezes the zombie, blinds it and drops its target during the mutation; AfterMutation
    /// reverses this. Static zombies ignore both.
    /// </summary>
    public override void OnMutationStart(CharacterMutation mutation, bool playAnimation)
    {
        if (IsStatic)
            return;
        
        SetVisible();
        Freeze(true);
        EnableSenses(false);
        Attacker.RemoveTarget();
    }

    public override void OnVision(GameObject target)
    {
        // Sightings while frozen, airborne or with a destroyed target are ignored.
        if (Frozen || target == null || !Mover.IsGrounded)
            return;
        
        if (IsStatic)
        {
            // A static zombie wakes only on a non-breakable target carrying one of its enemy tags;
            // breakable objects never wake it.
            if (target.HasAnyTags(EnemyTag) && !target.HasAnyTags(Tag.Breakable))
            {
                Character.OnWakeUp(target);
                return;
            }
        }
        else
        {
            HandleTarget(target.transform);
        }
    }

    public override void OnVisionLost(GameObject target) {}

    /// <summary>
    /// Chooses between charging, targeting and dropping the target for a seen object, provided it
    /// is closer than the current target. Runners use Sprint instead of Run when moving toward it.
    /// </summary>
    protected void HandleTarget(Transform target)
    {
        if (!CanMove() || !CanAttack())
            return;
        
        if (!Attacker.IsCloserThanCurrentTarget(target))
            return;

        var targetTags = target.GetTags();
        var hasEnemyTag = targetTags.HasAny(EnemyTag);
        var isRunning = Mutation.EffectType == MutationType.Run;
        MoveSpeed moveSpeed = isRunning ? MoveSpeed.Sprint : MoveSpeed.Run;
            
        if (hasEnemyTag)
        {
            // Targets tagged IgnoreAttack are not attacked; a non-runner charges past for 0.3
            // seconds with no target instead.
            if (!isRunning && targetTags.HasAny(Tag.IgnoreAttack))
            {
                State = BehaviourState.Charging;
                chargeTimer.Start(0.3f);
                Attacker.RemoveTarget();
                Mover.SetSpeed(moveSpeed);
                return;
            }

            if (isRunning)
            {
                // A runner locks onto an enemy within AttackRange plus one, e.g. within 3 units
                // for an AttackRange of 2, checked against BlockingView; out of DefaultAttackRange
                // from the attack origin it drops its target, and between the two it keeps its
                // current target.
                if (DetectionHelper.ObjectInRange(transform.position, target, Attacker.AttackRange + 1f, Attacker.BlockingView))
                {
                    Attacker.SetTarget(target);
                    return;
                }

                if (!DetectionHelper.ObjectInRange(Attacker.AttackOrigin.position, target, DefaultAttackRange))
                {
                    Attacker.RemoveTarget();
                    return;
                }
            }
            else 
            {
                // Out of attack range, a non-runner charges toward the enemy while already holding
                // it as target; in range it simply targets it.
                if (!Attacker.IsInAttackRange(target))
                {
                    State = BehaviourState.Charging;
                    Mover.MoveToward(target.transform.position, moveSpeed);
                    Attacker.SetTarget(target);
                    return;
                }
                
                Attacker.SetTarget(target);
                return;
            }
        }
        else if (targetTags.HasAny(Tag.Breakable) && !targetTags.HasAny(Tag.CannotAttack))
        {
            // Breakable, attackable objects are targeted only while within DefaultAttackRange of
            // the attack origin.
            if (DetectionHelper.ObjectInRange(Attacker.AttackOrigin.position, target, DefaultAttackRange))
                Attacker.SetTarget(target);
            else
                Attacker.RemoveTarget();
            return;
        }
    }

    public override void OnDanger(GameObject dangerGo)
    {
        // Danger is handled exactly like a sighting of the dangerous object.
        OnVision(dangerGo);
    }

    public override void SetStatic()
    {
        // Counted as static for the end-game condition; OnWakeUp later adds the object to the
        // remaining zombies.
        EndGameCondition.Instance.ZombiesRemainingCondition.AddStatic();
        
        IsStatic = true;
        Tags.AddTags(Tag.StaticCharacter);
        EnableSelection(false);
        StaticTrigger.gameObject.SetActive(true);
        // Senses stay on while static so the zombie can notice targets to wake on, unless senses
        // are ignored or IgnoreCloseHumans turns them off below.
        EnableSenses(!SensesIgnored);

        // The static trigger's Human and WorldEnemy layers decide whether close humans and world
        // enemies are detected while asleep.
        if (IgnoreCloseHumans)
        {
            EnableSenses(false);
            StaticTrigger.Layers = StaticTrigger.Layers.RemoveLayer(HumanLayerMask);
            StaticTrigger.Layers = StaticTrigger.Layers.RemoveLayer(WorldEnemyLayerMask);
        }
        else
        {
            StaticTrigger.Layers = StaticTrigger.Layers.AddLayer(HumanLayerMask);
            StaticTrigger.Layers = StaticTrigger.Layers.AddLayer(WorldEnemyLayerMask);
        }
        
        DefaultLayer = gameObject.layer;
        // A static zombie has no default speed and does not move on start; AfterWakeUp restores
        // walking.
        DefaultSpeed = MoveSpeed.None;
        Mover.MoveOnStart = false;
        
        if (!StaticVisible)
        {
            // An invisible static zombie is moved off the character layer, hidden from attackers
            // and frozen; OnWakeUp restores the layer and unfreezes the Mover.
            gameObject.layer = InvisibleLayer;
            IgnoredByAttacker(true);
            Mover.Freeze();
        }
        else
        {
            Mover.Stop();
        }
    }

    /// <summary>
    /// Only clears the flags; layer, trigger and tags set by SetStatic are left as they are.
    /// </summary>
    public override void UnsetStatic()
    {
        Mover.MoveOnStart = true;
        IsStatic = false;
    }

    [SignalReceiver(null, false)]
    public void WakeUp()
    {
        Character.OnWakeUp(null);
    }

    /// <summary>
    /// First half of waking: the zombie is frozen with senses and selection off, its static setup
    /// undone, and its end-game counts updated. AfterWakeUp finishes waking and applies
    /// wakeOrientation. Non-static zombies ignore the call.
    /// </summary>
    public override void OnWakeUp(GameObject waker)
    {
        if (!IsStatic)
            return;
        
        Freeze(true);
        EnableSelection(false);
        EnableSenses(false);
        gameObject.layer = DefaultLayer;
        gameObject.RemoveTags(Tag.StaticCharacter);
        StaticTrigger.gameObject.SetActive(false);

        if (!StaticVisible)
            Mover.Freeze(false);

        // Takes the waker's facing only when followWaker is set and the waker is tagged Zombie;
        // otherwise keeps the Mover's current orientation.
        wakeOrientation = followWaker && waker != null && waker.HasAnyTags(Tag.Zombie)
            ? waker.transform.forward : Mover.Orientation;
        EndGameCondition.Instance.ZombiesRemainingCondition.Add(gameObject);
        EndGameCondition.Instance.ZombiesRemainingCondition.WakeZombie();
    }

    public override void OnAlert(GameObject alert) { }
    public override void OnAlert(GameObject alert, Vector3 position, float radius) { }

    /// <summary>
    /// Facing chosen in OnWakeUp and applied by AfterWakeUp.
    /// </summary>
    private Vector3 wakeOrientation;

    public void AfterWakeUp()
    {
        IgnoredByAttacker(false);
        Freeze(false);
        EnableSelection(true);
        EnableSenses(true);
        DefaultSpeed = MoveSpeed.Walk;
        Mover.Orientation = wakeOrientation;
        // Starts moving at MoveSpeed.None in the restored orientation.
        Mover.Move(MoveSpeed.None);
    }

    public override void OnIdle() {}

    /// <summary>
    /// Alert sphere spawned by AlertExplosion and despawned by OnExplode.
    /// </summary>
    private SphereDetection alertExplosion;
    public override void WillExplodeNearby(Vector3 position, float radius) { }

    public override void OnStartClimbing()
    {
        base.OnStartClimbing();
        
        // Grabbing a ledge mid-jump ends the jump effect and unfreezes the zombie.
        if (Mutation.EffectType == MutationType.Jump)
        {
            Freeze(false);
            StopJump();
        }
    }

    public override void OnStep()
    {
        base.OnStep();
        
        if (Mutation.EffectType == MutationType.Jump)
            StopJump();
    }

    public override void CanStepOverWall()
    {
        // Stepping over walls is refused while reeling from damage or attacking.
        if (State is BehaviourState.Attacked or BehaviourState.Attacking)
            return;
        
        Mover.CanStepOver();
    }

    public override void OnTargetAcquired()
    {
        
    }

    public override void OnTargetLost()
    {
        // Resumes default movement and idles only when nothing else owns the zombie: not frozen,
        // senses on, not reeling or charging, not sacrificing, not mid-attack, and grounded. Any
        // sprint attack is stopped either way.
        if (!Frozen && 
            SensesEnabled && 
            State != BehaviourState.Attacked &&
            State != BehaviourState.Charging &&
            Mutation.EffectType != MutationType.Sacrifice &&
            Attacker.State != AttackerState.Attacking &&
            Mover.IsGrounded)
        {
            Mover.Move(DefaultSpeed, false);
            State = BehaviourState.Idle;
        }
        
        StopSprintAttack();
    }

    public override void OnStopAiming()
    {
        OnTargetLost();
    }

    public override void OnTargetMissed()
    {
        
    }

    public override void OnGrabbed(Transform assailant)
    {
    }

    public override void OnAttackStart() {}

    /// <summary>
    /// Starts an attack on the Attacker's target. Airborne zombies drop the target; self attacks
    /// just stop. A character target that is stepping is dropped; otherwise the zombie stops and
    /// either lunges with a sprint attack or, if GrabTargetOnAttack, grabs the target.
    /// Non-character targets can also trigger a sprint attack.
    /// </summary>
    public override void OnAttack()
    {
        if (Frozen)
            return;

        State = BehaviourState.Attacking;

        if (Mover.IsGrounded)
        {
            if (!Attacker.IsSelfAttack())
            {
                var interact = Attacker.Target;

                if (interact.GetComponent(out Character character))
                {
                    if (character.Behaviour.Mover.State is not MoveableState.Stepping)
                    {
                        Mover.Stop(false);
                        
                        if (ShouldAttackSprint(interact))
                        {
                            AttackSprint(interact);
                            return;
                        }
                        
                        if (GrabTargetOnAttack)
                            character.OnGrabbed(transform);
                    }
                    else
                    {
                        Attacker.RemoveTarget();
                    }
                }
                else
                {
                    if (ShouldAttackSprint(interact))
                    {
                        AttackSprint(interact);
                        return;
                    }

                    Mover.Stop(false);
                }

                return;
            }
            
            Mover.Stop(false);
            return;
        }
        
        Attacker.RemoveTarget();
    }

    /// <summary>
    /// A lunge happens only for a running, non-decelerating zombie facing an enemy that is farther
    /// than DefaultAttackRange plus 0.2 from it; closer enemies get a normal attack.
    /// </summary>
    private bool ShouldAttackSprint(Transform target)
    {
        return !Decelerating &&
               Mutation.EffectType is MutationType.Run &&
               target.GetTags().HasAny(EnemyTag) &&
               Attacker.IsInFront(Attacker.Target) &&
               !DetectionHelper.ObjectInRange(transform.position, Attacker.Target, DefaultAttackRange + 0.2f);
    }

    public override void OnAttackHit()
    {
        if (Frozen)
            return;
        
        Attacker.AttackHit();
    }

    public override void OnAttackStop()
    {
        if (Frozen)
            return;

        // Ending an attack ends any lunge, re-aims, and resumes walking if the target is gone or
        // out of range; the attack is reset in every case.
        StopSprintAttack();
        Attacker.Aim();
        
        if (!Attacker.HasTarget() || !Attacker.IsInAttackRange(Attacker.Target))
        {
            Mover.Move(DefaultSpeed);
            Attacker.RemoveTarget();
        }

        Attacker.ResetAttack();
    }

    public override void OnReloaded() {}

    /// <summary>
    /// Falling ends a jump effect and drops the target.
    /// </summary>
    public override void OnFall()
    {
        if (Mutation.EffectType == MutationType.Jump)
            StopJump();
        
        Character.AfterStepping(false);
        Attacker.RemoveTarget();
        IgnoredByAttacker(false);
    }

    /// <summary>
    /// Being pushed cancels stepping and returns the zombie to idle.
    /// </summary>
    public override void OnApplyForce()
    {
        Character.AfterStepping(false);
        IgnoredByAttacker(false);
        SetIdle();
    }

    public override void OnHitGround(float velocity)
    {
        // Landings during an explosion are ignored.
        if (Exploding)
            return;
        
        Freeze(false);
        EnableSenses(true);

        if (Mutation.EffectType == MutationType.Jump)
            StopJump();

        ApplyFallDamage(velocity);

        if (Health.IsDead)
            return;

        // Hard landings, with velocity 7 or more, keep the zombie moving, as does a runner not yet
        // decelerating; softer landings stop it. Zombies that do not move on start always stop.
        if (Mover.MoveOnStart)
        {
            if (velocity is >= 7f ||
                (DefaultSpeed == MoveSpeed.Sprint && !Decelerating))
                Mover.Move(DefaultSpeed, false);
            else
                Mover.Stop(false);
        }
        else
        {
            Mover.Stop(false);
        }
    }

    protected override void ApplyFallDamage(float velocity)
    {
        // Jumping zombies use the separate JumpDeathVelocityThreshold; other falls use
        // DeathVelocityThreshold, which the runner effect overwrites. Reaching the threshold kills
        // outright.
        switch (Mover.PreviousState)
        {
            case MoveableState.JumpFalling:
            case MoveableState.Jumping:
            {
                if (velocity >= FallDamage.JumpDeathVelocityThreshold)
                    Health.Kill(transform, DamageType.Fall);
                break;
            }
            default:
            {
                if (velocity >= FallDamage.DeathVelocityThreshold)
                    Health.Kill(transform, DamageType.Fall);
                break;
            }
        }
    }

    /// <summary>
    /// Only airborne hits matter. A jumping zombie that hits anything but a ceiling, i.e. a normal
    /// other than down, loses its velocity and is knocked back along the normal, then falls. Other
    /// airborne zombies are nudged away and down; a normal of (1, 0) gives a force of (0.5, -0.5).
    /// </summary>
    public override void OnHitWall(Vector2 normal)
    {
        if (!Mover.IsGrounded)
        {
            if (Mover.State is MoveableState.Jumping or MoveableState.JumpFalling)
            {
                if (normal != Vector2.down)
                {
                    Mover.ResetVelocity();
                    Body.AddForce(normal, ForceMode2D.Impulse);
                }

                Mover.Fall();
            }
            else
            {
                Body.AddForce((normal + Vector2.down) * 0.5f);
            }
        }
    }

    public virtual void AfterHitGround()
    {
        Freeze(false);

        // Zombies on a moving object or not set to move on start stay put after landing.
        if (!Mover.MoveOnStart || Mover.OnMovingObject)
            Mover.Stop();
        else
            Mover.Move(DefaultSpeed);
    }

    public override void AfterMutation(bool move)
    {
        if (IsStatic)
            return;
        
        Freeze(false);
        EnableSenses(true);
        Attacker.RemoveTarget();

        if (move)
            Mover.Move(DefaultSpeed);
    }

    public override void OnStuck()
    {
        if (!Frozen && Mover.IsGrounded)
        {
            SetIdle();

            if (Attacker.HasTarget() && !Attacker.Target.GetTags().HasAny(Tag.Breakable) && !Attacker.IsInFront(Attacker.Target))
            {
                Attacker.RemoveTarget();
                Mover.Move(DefaultSpeed, false);
            }

            if (!Attacker.HasTarget())
                Mover.Move(Vectors.Invert(Mover.Orientation), Decelerating ? MoveSpeed.Walk : DefaultSpeed, false);
        }
    }

    /// <summary>
    /// Non-static zombies ignore damage without parameters, while frozen or while inactive. Static
    /// zombies always wake first, then handle the damage if parameters were given.
    /// </summary>
    public override void OnDamage(Parameters lastDamages = null)
    {
        if (lastDamages == null || Frozen || !gameObject.activeInHierarchy)
        {
            if (!IsStatic)
                return;
        }

        if (IsStatic)
        {
            Character.OnWakeUp(null);
            AfterWakeUp();
        }
        
        State = BehaviourState.Idle;

        if (lastDamages == null)
            return;

        // Records the hitter's Attacker component, found in the children of the attacker
        // transform, as the assailant that UpdateAttackedState walks toward.
        Assailant = lastDamages.GetValue<Transform>(DamageParameter.Attacker).GetComponentInChildren<Attacker>();
        var damageType = lastDamages.GetValue<DamageType>(DamageParameter.DamageType);

        // Any damage other than the sacrifice itself interrupts a sacrifice.
        if (Mutation.EffectType == MutationType.Sacrifice && damageType != DamageType.Sacrifice)
            OnSacrificeInterrupted();

        // Chooses the reaction by damage type: melee-like hits and unknown types make the zombie
        // reel; fire makes it run unless it already sprints; gunfire makes it reel unless it is a
        // runner; explosion, electricity and poison cause no reaction here.
        switch (damageType)
        {
            case DamageType.Melee:
            case DamageType.Sword:
            case DamageType.Canon:
            case DamageType.Spikes:
                StopOnDamage();
                break;
            
            case DamageType.Fire:
            {
                if (Mover.CurrentSpeed != MoveSpeed.Sprint)
                    Mover.Move(MoveSpeed.Run, false);
                break;
            }
            
            case DamageType.Gun:
            case DamageType.Rifle:
            case DamageType.Shotgun:
            case DamageType.MachineGun:
            {
                if (Mutation.EffectType != MutationType.Run) 
                    StopOnDamage();
                break;
            }
            
            case DamageType.Explosion:
            case DamageType.Electricity:
            case DamageType.Poison:
                break;
            
            default:
                StopOnDamage();
                break;
        }
    }

    /// <summary>
    /// Knocks the zombie off any climb, stops it if grounded and starts the reeling timer read by
    /// UpdateAttackedState.
    /// </summary>
    private void StopOnDamage()
    {
        if (Mover.State is MoveableState.StartClimbing or MoveableState.Climbing or MoveableState.Stepping)
            CancelClimb();
        
        State = BehaviourState.Attacked;
        
        if (Mover.IsGrounded)
            Mover.Stop(false);
        
        DamagedTimer.Start();
    }

    protected override void CancelClimb()
    {
        ZombieAnimation.ResetStepping();
        Mover.Fall();
    }

    public override void OnDie(Parameters param = null)
    {
        // Grants sacrifice DNA for a completed sacrifice and updates end-game tracking; a null
        // reference is caught and logged with which of the referenced objects were null.
        try
        {
            if (param != null)
            {
                var damageType = param.GetValue<DamageType>(DamageParameter.DamageType);
            
                if (Mutation.EffectType == MutationType.Sacrifice && damageType == DamageType.Sacrifice)
                    MutationSelector.Instance.GainDna(sacrificeDnaReward);
            }

            // Static zombies were never added to the remaining zombies, so they are not removed
            // here.
            if (!IsStatic)
                EndGameCondition.Instance.ZombiesRemainingCondition.Kill(gameObject);
        
            EndGameTarget.KillTarget();
        }
        catch (NullReferenceException)
        {
            Debug.LogError("Null ref in Human OnDie on character " + SharedAsset.name +
                ", what's null?! Mutation? " + (Mutation == null) + "EndGameCondition? " +
                (EndGameCondition.Instance == null) + "ZombiesRemainingCondition? " +
                (EndGameCondition.Instance != null && EndGameCondition.Instance.ZombiesRemainingCondition == null) +
                "EndGameTarget? " + (EndGameTarget == null));
        }
    }

    public override void OnMagazineEmpty() {}
    public override void OnWeaponEmpty() {}

    /// <summary>
    /// Sends each mutation type to its effect method; CancelMutationEffect mirrors this switch.
    /// Unknown types and null mutations do nothing.
    /// </summary>
    public override void ApplyMutationEffect(CharacterMutation mutation)
    {
        if (mutation == null)
            return;
        
        switch (mutation.Type)
        {
            case MutationType.Run:
                ApplyRunnerEffect(mutation as RunnerMutation);
                break;
            case MutationType.Explode:
                ApplyBoomerEffect(mutation as BoomerMutation);
                break;
            case MutationType.Sacrifice:
                ApplySacrificeEffect(mutation as SacrificeMutation);
                break;
            case MutationType.Scream:
                ApplyScreamerEffect(mutation as ScreamerMutation);
                break;
            case MutationType.Jump:
                ApplyJumpEffect(mutation as JumpMutation);
                break;
            case MutationType.Spit:
                ApplySpitEffect(mutation as SpitMutation);
                break;
        }
    }
    
    /// <summary>
    /// Attack range saved before the runner effect replaces it; StartDecelerating puts it back.
    /// </summary>
    private float defaultAttackRange;

    /// <summary>
    /// Turns the zombie into a sprinter for the mutation's Duration with the mutation's attack
    /// range and fall threshold. A moving zombie changes speed in place; a standing one with no
    /// target starts sprinting.
    /// </summary>
    public virtual void ApplyRunnerEffect(RunnerMutation mutation)
    {
        startRunTimer.Start(1);
        Decelerating = false;
        RunTimer.Start(mutation.Duration);
        Attacker.ResetAttack();
        defaultAttackRange = Attacker.AttackRange;
        Attacker.AttackRange = mutation.AttackRange;
        DefaultSpeed = MoveSpeed.Sprint;
        
        if(Mover.State != MoveableState.Stand)
            Mover.SetSpeed(DefaultSpeed, false);
        else if (!Attacker.HasTarget())
            Mover.Move(DefaultSpeed, false);
        
        EnableSenses(true);
        FallDamage.DeathVelocityThreshold = mutation.DeathVelocityThreshold;
    }

    public bool CanStartRunning()
    {
        return startRunTimer.IsCompleteOrStopped();
    }

    /// <summary>
    /// The alert is spawned before the explosion object is created.
    /// </summary>
    public virtual void ApplyBoomerEffect(BoomerMutation mutation)
    {
        AlertExplosion(mutation);
        Explode(mutation.Explosion);
    }

    protected void AlertExplosion(BoomerMutation mutation)
    {
        // The alert sphere's radius is one unit beyond the damage radius, e.g. 4 for a
        // DamageRadius of 3.
        alertExplosion = ComponentSingleton<GamePoolManager>.Instance
            .Spawn(mutation.AlertExplosion, transform).GetComponent<SphereDetection>();
        alertExplosion.Radius = mutation.Explosion.DamageRadius + 1;
    }

    public bool Exploding { get; protected set; }

    /// <summary>
    /// Makes the zombie inert and invincible for the explosion's duration; Exploding also makes
    /// OnHitGround ignore landings. ResetZombieBehaviour clears both.
    /// </summary>
    protected void Explode(ExplosionAsset explosionAsset)
    {
        Exploding = true;
        Freeze(true);
        Attacker.RemoveTarget();
        Health.SetInvincible(true);
        Mover.Stop(false);
        EnableSelection(false);
        EnableSenses(false);
        explosionAsset.CreateGameObject(transform);
    }

    public virtual void OnExplode()
    {
        // Disables the collider and removes the alert sphere; a missing alert sphere is logged as
        // an exception.
        Capsule.enabled = false;

        if (alertExplosion != null)
            ComponentSingleton<GamePoolManager>.Instance.Despawn(alertExplosion.transform);
        else
            Debug.LogException(new Exception("Zombie Behaviour alertExplosion is null, should not be possible..."));
    }

    public virtual void ApplySacrificeEffect(SacrificeMutation mutation)
    {
        Sacrifice(mutation.DnaGain);
    }

    public virtual void ApplyScreamerEffect(ScreamerMutation mutation)
    {
        Scream(mutation.Scream);
    }

    public virtual void ApplyJumpEffect(JumpMutation mutation)
    {
        Jump(mutation);
    }

    /// <summary>
    /// Freezes the zombie facing its target and opens the spit menu; StopSpit restores movement and
    /// the saved orientation.
    /// </summary>
    public virtual void ApplySpitEffect(SpitMutation mutation)
    {
        Freeze(true);
        
        if (!alreadySpitting)
            BeforeSpitOrientation = Mover.Orientation;
        
        alreadySpitting = true;
        SpitMutation = mutation;
        EnableSenses(false);
        Attacker.RemoveTarget();
        Mover.Stop(false);
        OpenSpitMenu();
    }

    protected virtual void OpenSpitMenu()
    {
        // Spawns the menu prefab named by the mutation's Basic settings and hands it this
        // behaviour.
        SpitMenu = ComponentSingleton<GamePoolManager>.Instance.Spawn(SpitMutation.Basic.SpitMenuPrefab)
            .GetComponent<SpitMenu>();
        SpitMenu.Open(this);
    }

    /// <summary>
    /// Stores the chosen mutation before starting the spit on the character; OnSpit then launches
    /// its projectile.
    /// </summary>
    public void Spit(SpitMutation mutation)
    {
        SpitMutation = mutation;
        Character.StartSpit();
    }

    public override void StartSpit() {}

    public override void OnSpit()
    {
        SpitMutation.Basic.LaunchProjectile(transform);
    }

    public override void StopSpit()
    {
        // Restores the facing saved by the first ApplySpitEffect, so turns made while spitting are
        // undone.
        Mover.Orientation = BeforeSpitOrientation;
        Freeze(false);
        EnableSenses(true);
        Mover.Move(DefaultSpeed);
        SpitMutation = null;
        Mutation.CancelEffect();
    }

    protected void Jump(JumpMutation mutation)
    {
        Character.StartJump();
    }

    public override void OnStartPatroll(bool ignoreSenses) {}

    /// <summary>
    /// Freezes the zombie in preparation; OnJump performs the jump. A climbing zombie is turned
    /// around so its jump leaves the wall.
    /// </summary>
    public override void StartJump()
    {
        Freeze(true);
        
        if(Mover.State is MoveableState.Climbing or MoveableState.StartClimbing)
            Mover.InvertOrientation();
        
        Mover.Stop(false);
        Climber.ResetState();
        Attacker.RemoveTarget();
    }

    public override void OnJump()
    {
        Freeze(false);
        var mutation = Mutation.Effect as JumpMutation;
        // The mutation's start velocity is for facing forward; facing the other way mirrors its x,
        // so (4, 6) becomes (-4, 6).
        var equation = new Projectile2DEquation
        {
            StartPosition = transform.position,
            StartVelocity = Mover.Orientation == Vector3.forward
                ? mutation.StartVelocity
                : new Vector2(-mutation.StartVelocity.x, mutation.StartVelocity.y)
        };
        Mover.Jump(equation);
        // Climbing is re-enabled so the zombie can grab ledges mid-jump; OnStartClimbing then ends
        // the jump.
        Climber.Enable(true);
    }

    public override void JumpFall() {}
    public virtual void StopJump()
    {
        Mutation.CancelEffect();
    }

    /// <summary>
    /// Freezes and hides the zombie from selection while the sacrifice plays; the reward is paid in
    /// OnDie or cleared by OnSacrificeInterrupted.
    /// </summary>
    protected void Sacrifice(int dna)
    {
        sacrificeDnaReward = dna;
        Freeze(true);
        Attacker.RemoveTarget();
        Mover.Stop(false);
        EnableSenses(false);
        EnableSelection(false);
        Character.OnSacrificeStart();
    }

    protected void Scream(ScreamAsset screamAsset)
    {
        // The zombie freezes and the timer starts only if the scream object was actually created.
        if (screamAsset.CreateGameObject(transform, screamAsset.OriginOffset) != null)
        {
            Freeze(true);
            EnableSenses(false);
            Mover.Stop(false);
            Attacker.RemoveTarget();
            ScreamTimer.Start(screamAsset.ScreamDuration);
            screamAsset.PlayEffect(transform.position);
        }
    }

    private void UpdateRunning()
    {
        if (!runTimeout)
            runTimeout = RunTimer.IsComplete();

        // After the run times out with no target, a grounded, idle, moving zombie slows down
        // gradually; otherwise the run ends at once.
        if (runTimeout && !Decelerating && !Attacker.HasTarget())
        {
            if (Mover.IsGrounded && State == BehaviourState.Idle && Mover.State == MoveableState.Moving)
                StartDecelerating();
            else
                StopRunning();
        }
    }

    /// <summary>
    /// Restores the attack range, plays the stop animation and clears lunge data; FixedUpdate then
    /// decelerates and calls StopRunning at walking speed.
    /// </summary>
    protected virtual void StartDecelerating()
    {
        Attacker.AttackRange = defaultAttackRange;
        ZombieAnimation.PlayRunnerStop();
        Decelerating = true;
        Attacker.RemoveTarget();
        sprintAttackTarget = null;
        sprintAttackPos = null;
    }

    /// <summary>
    /// Clears every run timer and flag and ends the mutation effect; it does not change
    /// DefaultSpeed or attack range itself.
    /// </summary>
    public void StopRunning()
    {
        startRunTimer.Stop();
        RunTimer.Stop();
        runTimeout = false;
        Decelerating = false;
        sprintAttackTarget = null;
        sprintAttackPos = null;
        Mutation.CancelEffect();
    }

    /// <summary>
    /// Ends the scream once ScreamTimer completes.
    /// </summary>
    private void UpdateScreaming()
    {
        if (!ScreamTimer.IsComplete())
        {
            return;
        }
        
        ScreamTimer.Stop();
        EndScream();
    }

    public void EndScream()
    {
        Freeze(false);
        EnableSenses(true);
        Character.AnimationController.CancelPreventOtherAnimation();
        Mutation.CancelEffect();
        
        // A zombie that was starting to climb when it screamed continues the climb.
        if (Mover.State == MoveableState.StartClimbing)
            Mover.Climb();

        Mover.Move(DefaultSpeed);
    }

    public override void OnSacrificeStart() {}

    private void OnSacrificeInterrupted()
    {
        Mutation.CancelEffect();
        sacrificeDnaReward = 0;
        EnableSenses(true);
        EnableSelection(true);
        Freeze(false);
    }

    /// <summary>
    /// Starts a lunge toward the target: the Mover is disabled and the zombie counts as airborne
    /// while MoveSprintAttack drives the body; senses stay off until StopSprintAttack.
    /// </summary>
    private void AttackSprint(Transform target)
    {
        target.GetComponent(out sprintAttackTarget);
        Mover.enabled = false;
        SprintAttack = true;
        Mover.IsGrounded = false;
        EnableSenses(false);
    }

    private void MoveSprintAttack()
    {
        if (!SprintAttack)
            return;

        // Tracks the target while it is active, alive and not teleporting; otherwise the last
        // known position stays the destination.
        if (sprintAttackTarget != null && sprintAttackTarget.gameObject.activeInHierarchy && 
            !sprintAttackTarget.Components.Patroller.IsTeleporting &&
            !sprintAttackTarget.Components.Health.IsDead)
        {
            sprintAttackPos = sprintAttackTarget.transform.position;
        }
        
        if (sprintAttackPos.HasValue)
        {
            var targetPos = sprintAttackPos.Value;
            var distance = Vector3.Distance(transform.position, targetPos);
            // Moves a fraction of the way equal to twice the speed step over the distance; at
            // speed 6, a 0.02 s step and 3 units away that is 0.24 / 3 = 0.08, i.e. 0.24 units.
            // When the step exceeds the distance the fraction clamps to 1 and the body lands on
            // the point.
            Body.MovePosition(Vector3.Lerp(transform.position, targetPos, Mathf.Clamp01(
                Mover.GetSpeed(DefaultSpeed) * Time.fixedDeltaTime * 2 / distance)));
        }
        else
        {
            StopSprintAttack();
            Attacker.RemoveTarget();
        }
    }

    /// <summary>
    /// Returns movement control to the Mover and rechecks grounding, falling if the lunge ended in
    /// the air.
    /// </summary>
    public void StopSprintAttack()
    {
        if (!SprintAttack)
            return;

        sprintAttackPos = null;
        SprintAttack = false;
        Mover.enabled = true;
        Mover.UpdateIsGrounded();

        if (!Mover.IsGrounded)
        {
            Mover.Fall();
        }
        
        sprintAttackTarget = null;
        EnableSenses(true);
    }

    /// <summary>
    /// Mirrors ApplyMutationEffect: runner and jump effects have cleanup, the other effects have
    /// empty overridable hooks.
    /// </summary>
    public override void CancelMutationEffect()
    {
        if (Mutation.Effect == null)
            return;
        
        switch (Mutation.Effect.Type)
        {
            case MutationType.Run:
                CancelRunnerEffect();
                break;
            case MutationType.Explode:
                CancelBoomerEffect();
                break;
            case MutationType.Sacrifice:
                CancelSacrificeEffect();
                break;
            case MutationType.Scream:
                CancelScreamEffect();
                break;
            case MutationType.Jump:
                CancelJumpEffect();
                break;
            case MutationType.Spit:
                CancelSpitEffect();
                break;
        }
    }

    public virtual void CancelRunnerEffect()
    {
        StopRunning();
    }

    public virtual void CancelJumpEffect()
    {
        StopJump();
    }

    public virtual void CancelBoomerEffect() { }
    public virtual void CancelSacrificeEffect() { }
    public virtual void CancelScreamEffect() { }
    public virtual void CancelSpitEffect() { }

    /// <summary>
    /// A despawned zombie is removed from the remaining-zombies count and restored to its saved
    /// state for reuse.
    /// </summary>
    private void OnDespawned()
    {
        EndGameCondition.Instance.ZombiesRemainingCondition.Kill(gameObject);
        Reset<ResetZombieBehaviour, ZombieBehaviour>(this);
    }

    public override IResetComponent<BaseComponent> Save()
    {
        var reset = new ResetZombieBehaviour();
        reset.Save(this);
        return reset;
    }

    /// <summary>
    /// Captures layer, sprite color and the grab flag when saved, and on reset clears every timer,
    /// flag and lunge field this behaviour sets at runtime.
    /// </summary>
    protected class ResetZombieBehaviour : ResetCharacterBehaviour, IResetComponent<ZombieBehaviour>
    {
        private Color defaultColor;
        private bool grabTargetOnAttack;
        private int defaultLayer;
        
        public void Save(ZombieBehaviour component)
        {
            base.Save(component);
            defaultLayer = component.gameObject.layer;
            defaultColor = component.AnimationController.Animator.Sprite.color;
            grabTargetOnAttack = component.GrabTargetOnAttack;
        }

        public void Reset(ZombieBehaviour component)
        {
            base.Reset(component);
            component.AnimationController.Animator.Sprite.color = defaultColor;
            component.StopAllCoroutines();
            component.EnableSelection(true);
            component.Health.SetInvincible(false);
            component.Exploding = false;
            component.ScreamTimer.Stop();
            component.RunTimer.Stop();
            component.startRunTimer.Stop();
            component.chargeTimer.Stop();
            component.Capsule.enabled = true;
            component.IsStatic = false;
            component.DefaultAttackRange = 0;
            component.GrabTargetOnAttack = grabTargetOnAttack;
            component.runTimeout = false;
            component.alreadySpitting = false;
            component.Decelerating = false;
            component.SprintAttack = false;
            component.sprintAttackTarget = null;
            component.sprintAttackPos = null;
            // Static setup is undone here: the trigger is switched off and the saved layer
            // restored.
            component.StaticTrigger.gameObject.SetActive(false);
            component.gameObject.layer = defaultLayer;
        }
    }
}
