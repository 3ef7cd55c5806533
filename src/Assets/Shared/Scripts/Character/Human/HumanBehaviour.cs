/*
 * Runs a human character's reaction state machine. Each unfrozen frame, Update sends control to
 * the handler for the current State, and those handlers poll Timers. Callbacks from vision, danger
 * and alert zones, the mover, the weapon, damage, screams and animation events change State and
 * start those timers. OnStateChanged stops most timers, so each state begins with fresh ones.
 * Alerts spread to nearby characters through a pooled alert effect. Aiming tweens
 * VisionCone.DeviationAngle with DOTween and copies the angle onto the effect animator's rotation.
 * Spawning registers the human with the end-game kill condition, and despawning unregisters it and
 * restores defaults through ResetHumanBehaviour.
 */
using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// RequireComponent keeps a HumanAnimationController on the object, which OnCreate reaches by
/// casting AnimationController.
/// </summary>
[SerializeInEditor("Behaviour"),RequireComponent(typeof(HumanAnimationController))]
public class HumanBehaviour : CharacterBehaviour {
    /// <summary>
    /// Prefab that RelayAlert spawns when RelayAlertOverTime is off. Its reference is dropped right
    /// after setup, so this class does not despawn it.
    /// </summary>
    [SerializeField] private Transform oneshotAlerter;
    /// <summary>
    /// Prefab that RelayAlert spawns when RelayAlertOverTime is on. It is kept in alerter until
    /// AlertRelayTimer completes.
    /// </summary>
    [SerializeField, SerializeInEditor] private Transform continuousAlerter;
    /// <summary>
    /// Scales the relay radius for alerts whose source has no enemy tag. With a radius of 4, a
    /// ratio of 0.25 gives 1, which is above the 0.5 threshold, so an alerter spawns. A ratio of
    /// 0.1 gives 0.4, so nothing is relayed.
    /// </summary>
    [SerializeInEditor, Range(0, 1)] public float AlertRelayRatio;
    /// <summary>
    /// Radius passed to Character.OnAlert whenever this human raises an alert from something it
    /// saw, sensed or heard.
    /// </summary>
    [SerializeInEditor] public float AlertRelayRadius = 4f;
    /// <summary>
    /// When set, the spawned alert effect stays alive for AlertRelayTimer, which is started with
    /// FleeingTimer.Duration, and Update despawns it once that timer completes.
    /// </summary>
    [SerializeInEditor] public bool RelayAlertOverTime;
    /// <summary>
    /// Gates every aiming method below; when false, AimToward, AimTarget, StopAiming and
    /// UpdateVision do nothing.
    /// </summary>
    [SerializeInEditor] public bool VisionFollowTarget;
    [SerializeInEditor("Rise On Death")] public bool RiseOnDeath = true;
    /// <summary>
    /// Amount handed to MutationSelector.GainDna when this human dies.
    /// </summary>
    [SerializeInEditor("ADN Gain")] public int AdnGainOnDeath = GameConf.AdnGain;
    [SerializeInEditor] public HumanAttitude Attitude;
    /// <summary>
    /// Holds the continuous alert effect only while it is relaying. It is null whenever no
    /// over-time relay is running.
    /// </summary>
    [SerializeInEditor] private AlertEffect alerter;
    /// <summary>
    /// Set by RelayAlert only for enemy-tagged alerts, read once and cleared by HandleAlert, and
    /// also cleared when a scream starts.
    /// </summary>
    private Vector3? alertPosition;
    /// <summary>
    /// Last danger handled by OnDanger. A different danger arriving while fleeing with an empty
    /// weapon makes the human scared.
    /// </summary>
    private Transform previousDanger;
    /// <summary>
    /// Set by SetCorneredOnFlee. While true, Flee no longer runs away from the danger. It is
    /// cleared when the human starts moving again, when the scared timer ends, and on reset.
    /// </summary>
    [SerializeField, SerializeInEditor] private bool cornered;

    /// <summary>
    /// Used as a 0.5 second window. A second direction change inside the window while fleeing
    /// counts as being cornered. While it runs, grab and damage reactions keep the current facing.
    /// </summary>
    public Timer FleeChangeDirection;
    /// <summary>
    /// Started on entering the alerted state and refreshed by every sighting. Its completion stops
    /// the human and plays the alert end animation.
    /// </summary>
    public Timer AlertedTimer;
    public Timer AlertRelayTimer;
    /// <summary>
    /// Started by OnAlertEnd. While it runs, CanBeAlerted rejects alerts whose source lacks an
    /// enemy tag. OnStateChanged does not stop it, so it survives state changes.
    /// </summary>
    public Timer IgnoreHumanAlertTimer;
    public Timer FleeingTimer;
    public Timer ScaredTimer;
    public Timer FlipTimer;
    public Timer ScreamedTimer;
    public Timer TargetLostTimer;
    [SerializeInEditor("Random Flip")]
    public bool RandomFlip;
    /// <summary>
    /// Range for the interval between idle turns. Each draw post-increments RandomFlipSeed, so a
    /// given seed always yields the same sequence of intervals.
    /// </summary>
    public Range FlipTimeRange;
    public Range IdleChangeTimeRange;
    /// <summary>
    /// OnPaint replaces it with an integer in [-10000, 10000), because Unity's integer Random.Range
    /// excludes its upper bound.
    /// </summary>
    [SerializeInEditor("Random Flip Seed")] public int RandomFlipSeed;
    [SerializeInEditor("Invert Rise Direction")] public bool InvertRiseDirection = false;
    [SerializeInEditor("Scared On Alert")] public bool SetScaredOnAlert = false;

    [SerializeInEditor("Is Vip")] public bool IsVip = false;
    [SerializeInEditor] public bool IsContaminable;
    [SerializeInEditor] public bool ResistScream = false;
    [SerializeInEditor] public bool GrabbedOnAttacked = true;
    [SerializeInEditor] public bool AllowMultipleAttackers = false;
    [SerializeInEditor] public bool InvincibleOnAttack = false;
    [SerializeInEditor] public bool IgnoreDamages = false;
    [SerializeInEditor] public bool MoveTowardStaticTargets = true;
    /// <summary>
    /// Lets WillExplodeNearby start a flee. While fleeing this way, senses stay off until
    /// FleeingTimer completes.
    /// </summary>
    [SerializeInEditor] public bool FleeBeforeZombieExplode = false;

    // Private Members
    private Tween aimDeviation;
    /// <summary>
    /// Holds either the main aim tween or the delayed call scheduled in OnTargetLost, so
    /// StopAimTweens cancels whichever is pending.
    /// </summary>
    private Tween aimToward;
    /// <summary>
    /// Angle saved by AimToward when saveCurrentAngle is true; OnTargetLost aims back toward it
    /// after losing the target.
    /// </summary>
    private float previousDeviationAngle = 00f;
    /// <summary>
    /// Marks a flee started while cornered by an explosion warning, so WillExplodeNearby does not
    /// trigger again. It is cleared by state changes, by stopping, and when the flee timer ends.
    /// </summary>
    private bool fleeingExplosion;
    /// <summary>
    /// Parameters of the latest damage, read again by OnDamageEnd to choose the reaction after the
    /// hit.
    /// </summary>
    private Parameters lastDamages;

    public HumanAsset SharedAsset { get; private set; }
    public HumanAnimationController HumanAnimation { get; private set; }
    /// <summary>
    /// These properties look up Character.Components on every access rather than caching the
    /// component.
    /// </summary>
    public Stopper Stopper { get { return Character.Components.Stopper; } }
    public Patroller Patroller { get { return Character.Components.Patroller; } }
    public Interact Interact { get { return Character.Components.Interact; } }
    public Trigger AlertZone { get { return Character.Components.AlertZone; } }
    public AlertReporter AlertReporter { get { return Character.Components.AlertReporter; } }
    public PhysicObjectThrower PhysicObjectThrower { get { return Character.Components.PhysicObjectThrower; } }

    public Vector3? AlertPosition { get { return alertPosition; } }
    /// <summary>
    /// Recorded just before the human stops for landing, a scream or a new target, so
    /// AfterHitGround can resume walking.
    /// </summary>
    public bool WasMoving { get; private set; }
    /// <summary>
    /// Base initialization runs only when CanExecute, but SharedAsset is always assigned. The 'as'
    /// cast leaves it null if the asset is not a HumanAsset.
    /// </summary>
    public override void Initialize() {
        if (CanExecute) {
            base.Initialize();
        }
        SharedAsset = Asset.Asset as HumanAsset;
    }
    /// <summary>
    /// Brings the Vip tag in line with IsVip after loading, adding or removing it so that a stale
    /// tag is not kept.
    /// </summary>
    public override void OnGameObjectDeserialized() {
        if (IsVip) {
            Tags.AddTags(Tag.Vip);
        } else {
            Tags.RemoveTags(Tag.Vip);
        }
    }

    protected override void OnCreate() {
        base.OnCreate();
        HumanAnimation = AnimationController as HumanAnimationController;
    }

    private void OnPaint() {
        RandomFlipSeed = UnityEngine.Random.Range(-10000, 10000);
    }
    /// <summary>
    /// Unfreezes and registers with the kill-human end-game condition. OnDespawned removes that
    /// registration again.
    /// </summary>
    private void OnSpawned() {
        Freeze(false);
        ComponentSingleton<EndGameCondition>.Instance.KillHumanCondition.Add(this);
    }
    /// <summary>
    /// Returns to a clean idle: aim tweens killed, current action stopped with State set to Idle,
    /// and every timer stopped, including any continuous alerter being despawned.
    /// </summary>
    public override void SetIdle() {
        base.SetIdle();
        StopAimTweens();
        StopCurrentAction();
        StopAllTimers();
    }

    /// <summary>
    /// The registration reads 'enabled' before it is overwritten below, so it is added or removed
    /// only on a real transition and is not added twice.
    /// </summary>
    public override void SetActive(bool active) {
        if (active) {
            if (!enabled) {
                ComponentSingleton<EndGameCondition>.Instance.KillHumanCondition.Add(this);
            }
        } else if (enabled) {
            ComponentSingleton<EndGameCondition>.Instance.KillHumanCondition.Remove(this);
        }
        EnableSenses(active);
        EnableSelection(active);

        Capsule.enabled = active;
        enabled = active;
        if (!active) {
            Mover.Stop(false);
        }
        HumanAnimation.SetActive(active);
    }
    /// <summary>
    /// Does nothing if there is no mover; otherwise walking is the default speed used by
    /// AfterHitGround and OnAlertEnd.
    /// </summary>
    public override void InitializeDefaultSpeed() {
        if (Mover != null) {
            DefaultSpeed = MoveSpeed.Walk;
        }
    }
    public override void OnMutationStart(CharacterMutation mutation, bool playAnimation) {
    }
    /// <summary>
    /// While frozen, no state handler runs and a running relay is not cleaned up. The visible
    /// target is still cleared at the end of every frame, so it only persists while OnVision keeps
    /// setting it. Attacking, StartAlert and other unlisted states have no per-frame handler.
    /// </summary>
    private void Update() {
        if (!Frozen) {
            switch (State) {
                case BehaviourState.Idle:
                    UpdateIdleState();
                    break;
                case BehaviourState.Alerted:
                    UpdateAlertedState();
                    break;
                case BehaviourState.Fleeing:
                    UpdateFleeingState();
                    break;
                case BehaviourState.Charging:
                    UpdateChargingState();
                    break;
                case BehaviourState.Attacked:
                    UpdateAttackedState();
                    break;
                case BehaviourState.Scared:
                    UpdateScaredState();
                    break;
                case BehaviourState.Screamed:
                    UpdateScreamState();
                    break;
            }
            // Ends an over-time relay once its timer completes by returning the alert effect to
            // the pool.
            if (RelayAlertOverTime && AlertRelayTimer.IsComplete()) {
                ComponentSingleton<GamePoolManager>.Instance.Despawn(alerter.transform);
                alerter = null;
            }
        }
        Weapon.RemoveVisibleTarget();
    }
    /// <summary>
    /// Idle work is skipped while the patroller is acting. An interrupted patrol resumes, and
    /// walking cancels the flip timer so the next stand draws a fresh interval.
    /// </summary>
    private void UpdateIdleState() {
        var state = Patroller.State;
        if (state != Patroller.PatrolState.Acting) {
            if (state == Patroller.PatrolState.Interrupted) {
                ResumePatrol();
            } else if (Mover.State != MoveableState.Stand) {
                FlipTimer.Stop();
            } else {
                if (RandomFlip) {
                    if (!FlipTimer.Started) {
                        // Post-increment means that seed 5 draws this interval, and the next draw
                        // uses 6.
                        FlipTimer.Start(FlipTimeRange.GetRandom(RandomFlipSeed++));
                    }
                    if (FlipTimer.IsComplete()) {
                        FlipTimer.Start(FlipTimeRange.GetRandom(RandomFlipSeed++));
                        // The turn animation plays only if the human is still idle and standing
                        // when the interval ends.
                        if (State == BehaviourState.Idle && Mover.State==MoveableState.Stand) {
                            HumanAnimation.PlayTurn();
                        }
                    }
                }
                // Because && binds tighter than ||, the standing term alone satisfies this
                // condition. Since this branch is entered with the mover standing, senses are
                // re-enabled on each such frame.
                if (!Frozen && !SensesEnabled && Mover.IsGrounded && Mover.State == MoveableState.Moving || Mover.State == MoveableState.Stand) {
                    EnableSenses(true);
                }
            }
        }
    }
    /// <summary>
    /// Also passed as the completion callback of the return aim scheduled in OnTargetLost.
    /// </summary>
    private void ResumePatrol() {
        EnableSenses(true);
        Patroller.Resume();
    }
    /// <summary>
    /// The timer is started here if no alert call started it already.
    /// </summary>
    private void UpdateAlertedState() {
        if (!AlertedTimer.Started)
            AlertedTimer.Start();

        // Checked every frame while alerted, so the stop and the end animation repeat each frame
        // until the state changes.
        if (AlertedTimer.IsComplete()) {
            Mover.Stop(false);
            HumanAnimation.PlayAlertEnd();
        }
        // Completes only after the non-vision-follow branch of OnTargetLost starts it. The human
        // then stops, refreshes the alert and plays the standing alert pose.
        if (TargetLostTimer.IsComplete()) {
            WasMoving = false;
            Mover.Stop(false);
            ContinueAlert();
            HumanAnimation.PlayAlertStand();
        }

        // A vision-following human that is targeting but no longer has a target goes through the
        // target-lost path.
        if (SharedAsset.VisionFollowTarget && Attacker.Targeting && !Attacker.HasTarget()) {
            Character.OnTargetLost();
        }
    }
    private void UpdateFleeingState() {
        if (State == BehaviourState.Fleeing) {
            if (!FleeingTimer.Started)
                FleeingTimer.Start();

            // When the flee time is up, an explosion flee first restores senses and clears the
            // cornered flags.
            if (FleeingTimer.IsComplete()) {
                if (FleeBeforeZombieExplode) {
                    EnableSenses(true);
                    cornered = false;
                    fleeingExplosion = false;
                }
                // The human turns back and re-alerts only when grounded, with no target, and not
                // climbing, falling, pushed or stepping. Otherwise it retries every 0.5 seconds
                // until those conditions hold.
                if (Mover.IsGrounded && !Weapon.HasTarget() && Mover.State != MoveableState.Climbing && Mover.State != MoveableState.Falling && Mover.State != MoveableState.Pushed && Mover.State != MoveableState.Stepping) {
                    Mover.Stop(false);
                    Mover.InvertOrientation();
                    RestartAlert();
                } else {
                    FleeingTimer.Start(0.5f);
                }
            }
        }
    }

    /// <summary>
    /// Called when the human is stuck, about to fall, blocked by a door, or changes direction twice
    /// within the flee window. A fleeing human stops and, depending on attitude, becomes scared or
    /// alerted. A charging human only stops.
    /// </summary>
    private void SetCorneredOnFlee(bool changeDirection) {
        if (!Frozen) {
            if (State == BehaviourState.Fleeing) {
                cornered = true;
                if (changeDirection) {
                    Mover.InvertOrientation();
                }
                Mover.Stop(false);
                if (Attitude == HumanAttitude.Fearfull) {
                    SetScared();
                } else {
                    State = BehaviourState.Alerted;
                }
            } else if (State == BehaviourState.Charging) {
                Mover.Stop(false);
            } else if(Attacker.State != AttackerState.Attacking && Mover.IsGrounded) {
                // Outside fleeing and charging, a grounded human that is not mid-attack is given
                // the inverted orientation at MoveSpeed.None instead of being stopped.
                Mover.Move(Vectors.Invert(Mover.Orientation), MoveSpeed.None, false);
            }
        }
    }
    private void UpdateAttackedState() {
        // The grab is released when the assailant is gone, inactive, or now targets something
        // else.
        if (GrabbedOnAttacked && IsGrabbed && (Assailant == null || !Assailant.gameObject.activeInHierarchy || Assailant.Target != transform)) {
            CancelGrab();
            Assailant = null;
            // Reverses the IgnoredByAttacker(true) that OnGrabbed applied under the same
            // condition.
            if (!AllowMultipleAttackers) {
                IgnoredByAttacker(false);
            }
            Mover.Stop(false);
            RestartAlert();
            HumanAnimation.PlayAlertStand();
        }
    }
    private void UpdateScaredState() {
        // SetScared usually starts this timer. If it is not running, the first scared frame starts
        // it, and OnScared fires only when the timer goes from stopped to started.
        if (!ScaredTimer.Started) {
            ScaredTimer.Start();
            Character.OnScared();
        }
        if (ScaredTimer.IsComplete()) {
            // Clearing cornered lets the next Flee run again. Clearing previousDanger stops the
            // next danger from being compared with an old one.
            cornered = false;
            previousDanger = null;
            RestartAlert();
        }
    }
    private void UpdateScreamState() {
        if (ScreamedTimer.IsComplete()) {
            HumanAnimation.OnScreamEnd();
        }
    }
    /// <summary>
    /// Works together with the per-frame RemoveVisibleTarget in Update: a charge loses its target
    /// on the first frame it is not seen.
    /// </summary>
    private void UpdateChargingState() {
        if (!Weapon.HasVisibleTarget()) {
            Character.OnTargetLost();
        }
    }

    /// <summary>
    /// Stops the state-scoped timers, so each state handler starts its own timer fresh.
    /// FleeChangeDirection, IgnoreHumanAlertTimer and AlertRelayTimer are not stopped here and so
    /// survive state changes.
    /// </summary>
    protected override void OnStateChanged() {
        base.OnStateChanged();
        FlipTimer.Stop();
        ScreamedTimer.Stop();
        AlertedTimer.Stop();
        fleeingExplosion = false;
        FleeingTimer.Stop();
        ScaredTimer.Stop();
        VisionCone.ResetDirection();
        TargetLostTimer.Stop();
    }

    public override void OnDirectionChange() {
        VisionCone.ResetDirection();
        if (State == BehaviourState.Fleeing) {
            FleeChangeDirection.Update();
            // The first direction change while fleeing opens the 0.5 second window; a change while
            // the window is still running corners the human without turning it around.
            if (!FleeChangeDirection.Started) {
                FleeChangeDirection.Start(0.5f);
            } else {
                SetCorneredOnFlee(false);
            }
        }
    }
    /// <summary>
    /// Stopping drops the moving-attack attachment and, while fleeing, turns senses back on.
    /// Starting to move clears cornered, aiming, the stopper, the target, the assailant and the
    /// narrowed vision cone.
    /// </summary>
    public override void OnSpeedChange() {
        IgnoredByAttacker(false);
        Weapon.Idle(true);
        if (Mover.CurrentSpeed == MoveSpeed.None) {
            fleeingExplosion = false;
            StopMovingAttack();
            if (State == BehaviourState.Fleeing) {
                EnableSenses(true);
            }
        } else {
            cornered = false;
            StopAimTweens();
            Stopper.SetActive(false);
            Climber.ResetState();
            Weapon.RemoveTarget();
            Assailant = null;
            ResetVision();
        }
    }
    protected override void CancelClimb() {
        HumanAnimation.ResetStepping();
        Mover.Fall();
    }
    /// <summary>
    /// Restores the non-aiming cone settings from the asset; the aiming methods swap in the Aim*
    /// values instead.
    /// </summary>
    public void ResetVision() {
        VisionCone.RayCount = SharedAsset.RayCount;
        VisionCone.Angle = SharedAsset.FieldOfView;
        VisionCone.Distance = SharedAsset.Distance;
        VisionCone.DeviationAngle = 0;
        VisionCone.UpdateAngles(true);
    }

    public override void OnStuck() {
        SetCorneredOnFlee(true);
    }
    public override void OnImminentFall() {
        SetCorneredOnFlee(true);
    }
    /// <summary>
    /// When the human is pushed by a force, it drops to idle, is marked alerted with senses off,
    /// and loses its target. OnHitGround turns senses back on. If senses are ignored, only the
    /// stepping and attacker flags are reset.
    /// </summary>
    public override void OnApplyForce() {
        Character.AfterStepping(false);
        IgnoredByAttacker(false);
        if (!SensesIgnored) {
            SetIdle();
            ContinueAlert();
            EnableSenses(false);
            Weapon.RemoveTarget();
        }
    }
    /// <summary>
    /// The landing velocity limit is inclusive. The moving state is saved before the stop so that
    /// AfterHitGround can resume the earlier movement.
    /// </summary>
    public override void OnHitGround(float velocity) {
        EnableSenses(true);
        if (velocity >= MinLandingVelocity) {
            ApplyFallDamage(velocity);
        }
        SaveMovingState();
        Mover.Stop(false);
    }
    public override void OnHitWall(Vector2 normal) {
        if (!Mover.IsGrounded) {
            // When airborne, the human gets an impulse away from the wall and downward. A normal
            // of (1,0) gives (1,-1) × 0.5 = (0.5,-0.5).
            Body.AddForce((normal + Vector2.down) * 0.5f, ForceMode2D.Impulse);
        }
    }

    /// <summary>
    /// Checked in order of priority: a moving platform stops the human, patrol follow or push hands
    /// over to the patroller, fleeing resumes running, and earlier walking resumes the default
    /// speed. WasMoving is then cleared so it affects only one landing.
    /// </summary>
    public void AfterHitGround() {
        if (Mover.OnMovingObject) {
            Mover.Stop(true);
        } else if (Patroller.State == Patroller.PatrolState.Following || Patroller.State == Patroller.PatrolState.Pushed) {
            Patroller.OnHitGround();
        } else if (State == BehaviourState.Fleeing) {
            Mover.Move(MoveSpeed.Run, true);
        } else if (WasMoving) {
            Mover.Move(DefaultSpeed, true);
        }
        WasMoving = false;
    }
    private void SaveMovingState() {
        WasMoving = Mover.CurrentSpeed > MoveSpeed.None;
    }
    public override void WillExplodeNearby(Vector3 position, float radius) {
        // The guard keeps one warning from starting a flee while already fleeing, screamed,
        // frozen, ignoring senses, or in an explosion flee.
        if (FleeBeforeZombieExplode && State != BehaviourState.Fleeing && State != BehaviourState.Screamed && !fleeingExplosion && !Frozen && !SensesIgnored) {
            Flee(position);
        }
    }
    public override void CanStepOverWall() {
        Mover.CanStepOver();
    }
    public override void OnInteractNearby(GameObject interact) {
        // Only inactive doors are handled. Stopping returns the current speed, which is restored
        // if the door opens; otherwise the human acts as cornered.
        if (!Frozen && interact!=null && TagsExtentions.GetTags(interact).HasAny(Tag.Interactable) && Interact.IsReady()) {
            BaseBehaviour interactable = Interact.GetInteractableBehaviour(interact);
            InteractableState state = Interact.GetInteractableState(interact);
            if (interactable is DoorBehaviour && state == InteractableState.Inactive) {
                MoveSpeed speed = Mover.Stop(false);
                if (Interact.TryInteract(interact)) {
                    Mover.Move(speed, false);
                } else {
                    SetCorneredOnFlee(true);
                }
            }
        }
    }
    public override void OnVision(GameObject target) {
        // Ignored while grabbed or during the start-alert state. Each sighting refreshes the
        // alerted timer and sets the visible target for this frame.
        if (!IsGrabbed && State != BehaviourState.StartAlert && target != null) {
            AlertedTimer.Start();
            Weapon.SetVisibleTarget(target.transform);
            switch (State) {
                // An idle human raises a fresh alert at the target's position, while busy states
                // weigh the target through HandleTarget and a scared human just stops.
                case BehaviourState.Idle:
                    Character.OnAlert(target, target.transform.position, AlertRelayRadius);
                    break;
                case BehaviourState.Alerted:
                case BehaviourState.Fleeing:
                case BehaviourState.Charging:
                case BehaviourState.Attacking:
                    HandleTarget(target.transform);
                    break;
                case BehaviourState.Scared:
                    Mover.Stop(false);
                    break;
            }
            UpdateVision(target.gameObject);
        }
    }
    public override void OnVisionLost(GameObject target) {
        // Only losing sight of the current attack target clears the weapon target and returns the
        // weapon to aiming.
        if (target.transform == Attacker.Target) {
            Weapon.RemoveTarget();
            Weapon.Aim();
        }
    }
    public override bool CanAttack() {
        return Weapon.State != WeaponState.Reloading && base.CanAttack();
    }
    /// <summary>
    /// Reacts only to a target closer than the current one. While fleeing with an empty weapon, a
    /// second different danger makes the human scared; otherwise the attitude decides between
    /// attacking and fleeing.
    /// </summary>
    private void HandleTarget(Transform target) {
        if (Attacker.IsCloserThanCurrentTarget(target)) {
            Patroller.Interrupt();
            if (State == BehaviourState.Fleeing && Weapon.State == WeaponState.Empty && previousDanger != null && previousDanger != target) {
                SetScared();
            } else {
                switch (Attitude) {
                    case HumanAttitude.Combative:
                        // Approach is possible only if the climber can move forward. A static
                        // target is approached unless it is in attack range. If both are moving
                        // the same way, moving attack range is used; otherwise aim range. For
                        // example, a standing target just outside attack range is charged.
                        bool moveToTarget = Climber.CanMoveForward();
                        if (moveToTarget) {
                            if (!Weapon.IsTargetMoving(target)) {
                                moveToTarget = !Weapon.IsInAttackRange(target);
                            } else if (Mover.State == MoveableState.Moving && Weapon.TargetHasSameDirection(target)) {
                                moveToTarget = !Weapon.IsInMovingAttackRange(target);
                            } else {
                                moveToTarget = !Weapon.IsInAimRange(target);
                            }
                        }
                        AttackTarget(moveToTarget, target);
                        break;
                    case HumanAttitude.Neutral:
                        // A neutral human approaches only static targets beyond moving attack
                        // range, and only when MoveTowardStaticTargets is set; otherwise it
                        // attacks from where it stands.
                        AttackTarget(MoveTowardStaticTargets && !Weapon.IsTargetMoving(target) && !Weapon.IsInMovingAttackRange(target) && Climber.CanMoveForward(), target);
                        break;
                    case HumanAttitude.Fearfull:
                        if (State == BehaviourState.Fleeing) {
                            SetCorneredOnFlee(false);
                        } else {
                            Flee(target.position);
                        }
                        break;
                }
            }
        }
    }
    /// <summary>
    /// If the human cannot move or attack, it flees only when it can still move and its weapon is
    /// empty; otherwise it does nothing. Otherwise it either charges or stops and targets.
    /// </summary>
    private void AttackTarget(bool moveToTarget, Transform target) {
        if (!CanMove() || !CanAttack()) {
            if (CanMove() && Weapon.State == WeaponState.Empty) {
                Flee(target.position);
            }
        } else {
            if (moveToTarget) {
                MoveToTarget(target);
            } else {
                SetTarget(target);
            }
        }
    }
    /// <summary>
    /// Freezes and shuts down senses, selection and targeting before spawning the explosion, then
    /// kills through Health. explosionIndex must index SharedAsset.ExplosionAssets.
    /// </summary>
    public void Explode(int explosionIndex) {
        Freeze(true);
        Attacker.RemoveTarget();
        Health.SetInvincible(true);
        Mover.Stop(false);
        EnableSelection(false);
        EnableSenses(false);
        SharedAsset.ExplosionAssets[explosionIndex].CreateGameObject(null,transform.position);
        Health.Kill();
    }
    public override bool CanMove() {
        return !IsGrabbed && base.CanMove();
    }
    private void MoveToTarget(Transform target) {
        State = BehaviourState.Charging;
        Mover.MoveToward(target.transform.position, MoveSpeed.Run);
    }
    /// <summary>
    /// Faces and stops toward the target. If the weapon already has this target, targeting is
    /// simply resumed; otherwise the target replaces the current one when there is none or it is
    /// closer.
    /// </summary>
    private void SetTarget(Transform target) {
        VisionCone.ResetDirection();
        Mover.LookToward(target.position);
        Mover.Stop(false);
        if (Weapon.IsTarget(target)) {
            Weapon.Attack.Targeting = true;
        } else if (!Weapon.HasTarget() || Weapon.CloserThanCurrentTarget(target)) {
            Weapon.SetTarget(target);
        }
    }
    #region Aiming
    /// <summary>
    /// Tweens the cone's deviation to the angle, then hands over to AimDeviation for the sway.
    /// Unity's Mathf.Sign returns 1 for 0, so the first swing goes toward the range minimum only
    /// for negative angles.
    /// </summary>
    public override void AimToward(float angle, bool speedBased, float setAngleDuration, bool playStartAim, bool playDeviations, bool keepAlerted, Range stayDeviationAngle, float deviationDuration, bool saveCurrentAngle, Action onComplete = null) {
        if (VisionFollowTarget) {
            if (saveCurrentAngle) {
                previousDeviationAngle = angle;
            }
            ContinueAlert();
            StopAimTweens();
            Weapon.ForceAim();
            VisionCone.RayCount = SharedAsset.AimRayCount;
            VisionCone.Angle = SharedAsset.AimFieldOfView;
            VisionCone.Distance = SharedAsset.AimDistance;
            // With SetSpeedBased(true), DOTween treats setAngleDuration as degrees per second. The
            // call in OnTargetLost therefore turns at 10 degrees per second, whatever the angle.
            aimToward = DOTween.To(() => VisionCone.DeviationAngle, amount => VisionCone.DeviationAngle = amount, angle, setAngleDuration).SetSpeedBased(speedBased).SetEase(Ease.InOutQuad).OnUpdate(() => { UpdateTopRotation(keepAlerted); }).OnComplete(() => {
                if(onComplete != null) {
                    onComplete.Invoke();
                }
                AimDeviation(playDeviations, angle, keepAlerted, stayDeviationAngle, deviationDuration, Mathf.Sign(angle) < 0);
            });
            if (playStartAim) {
                HumanAnimation.StartAim();
            } else {
                HumanAnimation.Aim();
            }
        }
    }
    /// <summary>
    /// Shooting is blocked while the cone turns and re-allowed only when the tween completes, so an
    /// aim stopped early leaves AllowAttack false until another call changes it.
    /// </summary>
    private void AimTarget(float angle, float duration, bool keepAlerted) {
        if (VisionFollowTarget) {
            AllowShooting(false);
            StopAimTweens();
            VisionCone.RayCount = SharedAsset.AimRayCount;
            VisionCone.Angle = SharedAsset.AimFieldOfView;
            VisionCone.Distance = SharedAsset.AimDistance;
            aimToward = DOTween.To(() => VisionCone.DeviationAngle, amount => VisionCone.DeviationAngle = amount, angle, duration).SetEase(Ease.InOutQuad).OnUpdate(() => { UpdateTopRotation(keepAlerted); }).OnComplete(() => AllowShooting(true));
        }
    }
    private void AllowShooting(bool allow) {
        Weapon.AllowAttack = allow;
    }
    /// <summary>
    /// Swings between the angle plus the range minimum and the angle plus the maximum, restarting
    /// itself on each completion until killed. For example, angle -20 with range (-5,5) goes to
    /// -25, then -15, then -25 again.
    /// </summary>
    private void AimDeviation(bool playDeviations, float defaultangle, bool keepAlerted, Range stayDeviationAngle, float setAngleDuration, bool targetMin) {
        if (playDeviations) {
            var target = defaultangle + (targetMin ? stayDeviationAngle.MinValue : stayDeviationAngle.MaxValue);
            aimDeviation = DOTween.To(() => VisionCone.DeviationAngle, amount => VisionCone.DeviationAngle = amount, target, setAngleDuration).SetEase(Ease.InOutQuad).OnUpdate(() => { UpdateTopRotation(keepAlerted); }).OnComplete(() =>
            {
                AimDeviation(true, defaultangle, keepAlerted, stayDeviationAngle, setAngleDuration, !targetMin);
            });
        } else {
            aimDeviation.Kill();
        }
    }
    /// <summary>
    /// Ends forced aiming, optionally restores normal vision, and returns the human to idle with
    /// the alert timer stopped.
    /// </summary>
    public override void StopAiming(bool playStopAim, bool resetVision) {
        if (VisionFollowTarget) {
            StopAimTweens();
            Weapon.StopForceAim();
            if (playStopAim) {
                HumanAnimation.StopAim();
            }
            if (resetVision) {
                ResetVision();
            }
            AlertedTimer.Stop();
            State = BehaviourState.Idle;
        }
    }
    /// <summary>
    /// When the human faces left, the angle's sign is flipped, so the effect rotation mirrors the
    /// cone; Unity's Vector3 == compares approximately.
    /// </summary>
    private void UpdateTopRotation(bool keepAlerted) {
        if (keepAlerted) {
            RestartAlert();
        }
        float angle = VisionCone.DeviationAngle;
        var direction = transform.right;
        if (direction == Vector3.left) {
            angle = -angle;
        }

        HumanAnimation.EffectAnimator.transform.localRotation = Quaternion.Euler(0, 0, angle);
    }
    private void UpdateVision(GameObject target) {
        // Snaps the cone straight to the current attack target, killing any tween, but only while
        // attacking is allowed; during AimTarget's turn this does nothing.
        if (VisionFollowTarget && Weapon.AllowAttack && target.transform == Attacker.Target) {
            RestartAlert();
            StopAimTweens();
            float angle = VisionCone.LookAt(GetTargetAimPosition(target), SharedAsset.VisionAngleRange);
            HumanAnimation.EffectAnimator.transform.localRotation = Quaternion.Euler(0, 0, angle);
            if (SharedAsset.OverrideOnAim) {
                VisionCone.RayCount = SharedAsset.AimRayCount;
                VisionCone.Angle = SharedAsset.AimFieldOfView;
                VisionCone.Distance = SharedAsset.AimDistance;
            }
        }
    }
    /// <summary>
    /// Aims at the capsule position of a Character target, and otherwise at the target's transform
    /// position.
    /// </summary>
    private Vector3 GetTargetAimPosition(GameObject target) {
        Character character;
        if (target.GetComponent(out character)) {
            return character.Components.Capsule.GetPosition();
        }
        return target.transform.position;
    }
    #endregion
    public override void OnDanger(GameObject dangerGo) {
        // Ignores self-generated dangers, dangers tagged NoDanger, and dangers arriving during the
        // start-alert or attacked states. Grabbed humans accept the guard but do not react.
        if (dangerGo != null && State != BehaviourState.StartAlert && State != BehaviourState.Attacked && CanBeAlerted(dangerGo) && !TagsExtentions.HasAllTags(dangerGo, Tag.NoDanger)) {
            Transform danger = dangerGo.transform;
            if (!IsGrabbed) {
                bool reactToDanger = false;
                switch (State) {
                    case BehaviourState.Idle:
                        Character.OnAlert(dangerGo, danger.position, AlertRelayRadius);
                        break;
                    case BehaviourState.Alerted:
                        reactToDanger = true;
                        break;
                    case BehaviourState.Fleeing:
                        if (Weapon.State == WeaponState.Empty && previousDanger != null && previousDanger != danger) {
                            SetScared();
                        }
                        break;
                    case BehaviourState.Charging:
                    case BehaviourState.Attacking:
                        // Danger that was already seen, or a new one while another target is held,
                        // goes through HandleTarget; otherwise the human flees only if the danger
                        // is in front.
                        if(danger == previousDanger || (Attacker.HasTarget() && danger != Attacker.Target)) {
                            HandleTarget(danger);
                        } else {
                            reactToDanger = Attacker.IsInFront(danger);
                        }
                        break;
                    case BehaviourState.Scared:
                        SetScared();
                        break;
                }
                if (reactToDanger && CanReactToDanger()) {
                    Flee(danger.position);
                }
                // Updated after the checks above, so those checks compare against the danger seen
                // before this one.
                previousDanger = danger;
            }
        }
    }
    public override void OnWakeUp(GameObject waker) {
    }

    private bool CanReactToDanger() {
        // Ranged humans react unless firing or starting to aim. Melee humans react unless firing,
        // finishing an attack or reloading. Both must be able to move.
        return Attacker.DamageType != DamageType.Melee ? CanMove() && Weapon.State != WeaponState.Firing && Attacker.State != AttackerState.StartAiming : CanMove() && Weapon.State != WeaponState.Firing && Attacker.State != AttackerState.FinishAttack && Weapon.State != WeaponState.Reloading;
    }

    /// <summary>
    /// If not cornered, a grounded human flees away from the danger, or runs toward it when
    /// runToward is set. A cornered non-fearful human may make an explosion flee or turn to face
    /// the danger during a shell reload. A cornered fearful human with an empty weapon becomes
    /// scared.
    /// </summary>
    public void Flee(Vector3 danger, bool runToward = false) {
        if (State != BehaviourState.Screamed) {
            Patroller.Interrupt();
            if (!Frozen) {
                if (!cornered) {
                    if (Mover.IsGrounded) {
                        FleeingTimer.Start();
                        State = BehaviourState.Fleeing;
                        Weapon.RemoveTarget();
                        if (runToward) {
                            Mover.MoveToward(danger, MoveSpeed.Run);
                        } else {
                            Mover.MoveOpposite(danger, MoveSpeed.Run);
                        }
                        if (FleeBeforeZombieExplode) {
                            EnableSenses(false);
                            Weapon.RemoveTarget();
                        }
                    }
                } else if (Attitude != HumanAttitude.Fearfull) {
                    if (FleeBeforeZombieExplode) {
                        if (Mover.IsGrounded) {
                            // The flag keeps WillExplodeNearby from restarting this flee while it
                            // runs; the human faces the danger and runs with senses off.
                            fleeingExplosion = true;
                            FleeingTimer.Start();
                            State = BehaviourState.Fleeing;
                            Weapon.RemoveTarget();
                            Mover.LookToward(danger);
                            Mover.Move(MoveSpeed.Run, false);
                            EnableSenses(false);
                        }
                    } else {
                        // Cornered during a shell-by-shell reload, the human turns toward the
                        // danger unless the flee window is open, and its weapon goes idle.
                        if (Weapon.State == WeaponState.Reloading && Weapon.ReloadType == ReloadType.ShellByShell) {
                            if (!FleeChangeDirection.Started) {
                                Mover.LookToward(danger);
                            }
                            Weapon.Idle(true);
                        }
                    }
                } else {
                    if (Weapon.State == WeaponState.Empty) {
                        SetScared();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Sets Alerted and restarts the alert timer without reporting, unlike RestartAlert, which also
    /// tells the alert reporter.
    /// </summary>
    public void ContinueAlert() {
        State = BehaviourState.Alerted;
        AlertedTimer.Start();
    }
    public void RestartAlert() {
        State = BehaviourState.Alerted;
        AlertedTimer.Start();
        AlertReporter.ReportAlertStart();
    }
    /// <summary>
    /// Enters the start-alert state, which OnVision and OnDanger ignore, and drops the ignore-human
    /// window so later alerts are accepted.
    /// </summary>
    public void StartAlert() {
        State = BehaviourState.StartAlert;
        AlertedTimer.Start();
        IgnoreHumanAlertTimer.Stop();
        AlertReporter.ReportAlertStart();
        Character.Components.CharacterSignalProxy.SendAlerted();
    }
    public override void OnAlert(GameObject alert) {
        if (alert != null) {
            Character.OnAlert(alert, alert.transform.position, AlertRelayRadius);
        }
    }
    public override void OnAlert(GameObject alert, Vector3 position, float radius) {
        // A null alert skips CanBeAlerted, which lets OnScreamEnd raise a sourceless alert. Each
        // accepted alert updates the sound manager with 1.
        if (!SensesIgnored && (alert == null || CanBeAlerted(alert)) && CanReactToAlert()) {
            Patroller.Interrupt();
            ComponentSingleton<GameSoundManager>.Instance.UpdateAlert(1);
            if (SetScaredOnAlert) {
                SetScared();
            } else {
                switch(State) {
                    case BehaviourState.Idle:
                        Mover.Stop(false);
                        StartAlert();
                        RelayAlert(alert, position, radius);
                        break;
                    case BehaviourState.Alerted:
                        // An alerted human restarts the alert with a report for enemy-tagged
                        // sources, only refreshes it for others, and ignores a null source.
                        if (alert != null) {
                            if (TagsExtentions.HasAnyTags(alert, EnemyTag)) {
                                RestartAlert();
                            } else {
                                ContinueAlert();
                            }
                        }
                        break;
                    case BehaviourState.Scared:
                        SetScared();
                        break;
                }
            }
        }
    }
    /// <summary>
    /// The ignore window lasts as long as the alert did. If AlertedTimer.Duration is 3, alerts
    /// without an enemy tag are refused for 3 seconds.
    /// </summary>
    public void OnAlertEnd() {
        IgnoreHumanAlertTimer.Start(AlertedTimer.Duration);
        AlertReporter.ReportAlertEnd();
        Character.OnIdle();
        if (Mover.MoveOnStart) {
            Mover.Move(DefaultSpeed, false);
        } else {
            Mover.Stop(false);
        }
    }
    private bool CanBeAlerted(GameObject alert) {
        // A human ignores its own alerts. Sneaky sources count only when in front of the attacker.
        if (alert == gameObject && alert != null) {
            return false;
        } else if (!CanReactToAlert()) {
            return false;
        }
        IgnoreHumanAlertTimer.IsComplete();
        if (IgnoreHumanAlertTimer.Started && !TagsExtentions.HasAnyTags(alert, EnemyTag)) {
            return false;
        } else {
            return !TagsExtentions.HasAllTags(alert,Tag.Sneaky) || Attacker.IsInFront(alert.transform);
        }
    }
    private bool CanReactToAlert() {
        // Alerts are accepted only from a grounded human that is standing or walking, not frozen,
        // grabbed, screamed, attacked or charging, with senses in use.
        return !Frozen && !SensesIgnored && State != BehaviourState.Screamed && State != BehaviourState.Attacked && State != BehaviourState.Charging && !IsGrabbed && Mover.IsGrounded && (Mover.State == MoveableState.Stand || Mover.State == MoveableState.Moving);
    }
    private void RelayAlert(GameObject alert, Vector3 position, float radius) {
        // Enemy-tagged alerts keep the full radius and record their position for HandleAlert;
        // other alerts shrink by AlertRelayRatio. No effect spawns at or below a radius of 0.5.
        if (alert != null && TagsExtentions.HasAnyTags(alert, EnemyTag)) {
            alertPosition = position;
        } else {
            radius *= AlertRelayRatio;
        }

        if (radius > 0.5f) {
            alerter = (RelayAlertOverTime ? ComponentSingleton<GamePoolManager>.Instance.Spawn(continuousAlerter, AlertZone.transform) : ComponentSingleton<GamePoolManager>.Instance.Spawn(oneshotAlerter, AlertZone.transform)).GetComponent<AlertEffect>();
            alerter.AlertRadius = radius;
            alerter.Alerter = gameObject;
            if (RelayAlertOverTime) {
                // The relay lasts as long as the flee timer's duration.
                AlertRelayTimer.Start(FleeingTimer.Duration);
            } else {
                alerter = null;
            }
        }
    }
    /// <summary>
    /// Consumes the recorded alert position once: combative humans run to it, while neutral and
    /// fearful humans only face it.
    /// </summary>
    public void HandleAlert() {
        State = BehaviourState.Alerted;
        if (alertPosition.HasValue) {
            switch (Attitude) {
                case HumanAttitude.Combative:
                    Mover.MoveToward(alertPosition.Value, MoveSpeed.Run);
                    break;
                case HumanAttitude.Neutral:
                case HumanAttitude.Fearfull:
                    Mover.LookToward(alertPosition.Value);
                    break;
            }
            alertPosition = null;
        }
    }
    /// <summary>
    /// Every call restarts the scared timer, so repeated scares extend it; OnScared fires only when
    /// the timer was not already running.
    /// </summary>
    private void SetScared() {
        Patroller.Interrupt();
        State = BehaviourState.Scared;
        if (!ScaredTimer.Started) {
            Character.OnScared();
        }
        ScaredTimer.Start();
    }
    public override void OnIdle() {
        State = BehaviourState.Idle;
    }
    public override void ApplyMutationFromBlocker(CharacterMutation mutation) {
    }
    public override void OnTargetAcquired() {
        if (!Frozen && State != BehaviourState.Attacked) {
            if (VisionFollowTarget) {
                // Turns the cone to the target over 0.25 seconds with shooting blocked, restarting
                // the alert on each tween update.
                AimTarget(VisionCone.GetAngle(GetTargetAimPosition(Attacker.Target.gameObject), SharedAsset.VisionAngleRange), 0.25f, true);
            }
            TargetLostTimer.Stop();
            Stopper.SetActive(true);
            SaveMovingState();
            Mover.Stop(false);
            if (Weapon.IsEmpty) {
                ReloadWeapon();
            }
            State = BehaviourState.Attacking;
        }
    }
    /// <summary>
    /// Ignored while fleeing, scared, screamed, attacked, frozen, or still attacking.
    /// </summary>
    public override void OnTargetLost() {
        if (!Frozen && State != BehaviourState.Attacked && State != BehaviourState.Fleeing && State != BehaviourState.Scared && State != BehaviourState.Screamed &&
            Attacker.State != AttackerState.Attacking && Attacker.State != AttackerState.FinishAttack) {
            if (VisionFollowTarget) {
                ContinueAlert();
                TargetLostTimer.Stop();
                // After one second, the human aims back at the saved angle at 10 degrees per
                // second with no sway, then resumes patrol. The call is stored in aimToward so
                // that StopAimTweens can cancel it.
                aimToward = Timer.DelayedCall(1f, () => AimToward(previousDeviationAngle, true, 10, false, false, false, default(Range), 0f, false, ResumePatrol));
            } else if (Attacker.State != AttackerState.Aiming && Attacker.State != AttackerState.StartAiming) {
                ContinueAlert();
                TargetLostTimer.Start();
            }
        }
    }

    public override void OnStopAiming() {
        StopAimTweens();
        Stopper.SetActive(false);
        if (Weapon.State != WeaponState.Reloading) {
            Weapon.Idle(true);
        }
        if (Attacker.HasTarget()) {
            Character.OnTargetLost();
        }
        ResetVision();
    }
    public override void OnTargetMissed() {
    }
    public bool IsGrabbed { get; private set; }
    /// <summary>
    /// Skipped while stepping. IsGrabbed then blocks CanMove, OnVision, danger reactions and alerts
    /// until the grab is cancelled.
    /// </summary>
    public override void OnGrabbed(Transform assailantTransform) {
        if (GrabbedOnAttacked && Mover.State != MoveableState.Stepping) {
            StopAimTweens();
            Patroller.Interrupt();
            Assailant = assailantTransform.GetComponentInChildren<Attacker>();
            if (!FleeChangeDirection.Started)
                Mover.LookToward(assailantTransform.position);
            Mover.Stop(false);
            if (!AllowMultipleAttackers) {
                IgnoredByAttacker(true);
            }
            Stopper.SetActive(false);
            Weapon.Idle(true);
            State = BehaviourState.Attacked;
            IsGrabbed = true;
        }
    }
    private void CancelGrab() {
        IgnoredByAttacker(false);
        IsGrabbed = false;
    }
    public Transform MovingAttack { get; private set; }
    /// <summary>
    /// Spawns the moving-attack attachment at most once, at the prefab's local offset under this
    /// transform; StopMovingAttack or reset returns it to the pool.
    /// </summary>
    public void StartMovingAttack() {
        if (SharedAsset.Attachments.ContainsKey("moving_attack")) {
            Transform attachmentPrefab = SharedAsset.Attachments["moving_attack"].transform;
            if (MovingAttack == null) {
                MovingAttack = ComponentSingleton<GamePoolManager>.Instance.Spawn(attachmentPrefab, transform);
                MovingAttack.localPosition = attachmentPrefab.localPosition;
            }
        }
    }
    public void StopMovingAttack() {
        if (MovingAttack != null) {
            ComponentSingleton<GamePoolManager>.Instance.Despawn(MovingAttack);
            MovingAttack = null;
        }
    }
    public override void OnAttackStart() {
    }
    public override void OnAttack() {
        // Invincibility during an attack is lifted again in OnAttackStop.
        if (InvincibleOnAttack) {
            Health.SetInvincible(true);
        }
    }
    public override void OnAttackHit() {
        if (!Frozen && Weapon.State == WeaponState.Firing) {
            Weapon.AttackHit();
        }
    }
    public override void OnAttackStop() {
        if (!Frozen) {
            if (!Weapon.HasTarget()) {
                Weapon.RemoveTarget();
            }
            if (InvincibleOnAttack) {
                Health.SetInvincible(false);
            }
            Weapon.Aim();
        }
    }
    public override void OnReloaded() {
        Weapon.Aim();
    }
    public void StopAimTweens() {
        aimToward.Kill();
        aimDeviation.Kill();
    }
    public override void ApplyMutationEffect(CharacterMutation mutation) {
    }
    public override void CancelMutationEffect() {
    }
    public override void OnSacrificeStart() {
    }
    public override void OnStartPatroll(bool ignoreSenses) {
        if (ignoreSenses) {
            IgnoreSenses(ignoreSenses);
        }
        StopCurrentAction();
    }

    public override void StartJump() {
    }
    public override void OnJump() {
    }
    public override void JumpFall() {
    }
    public override void StartSpit() {
    }
    public override void OnSpit() {
    }
    public override void StopSpit() {
    }
    public override void OnMagazineEmpty() {
        ReloadWeapon();
    }
    /// <summary>
    /// The Attacking state has no per-frame handler in Update, so the human stands still while the
    /// weapon reloads.
    /// </summary>
    private void ReloadWeapon() {
        State = BehaviourState.Attacking;
        Mover.Stop(false);
        Weapon.StartReload();
    }
    public override void OnWeaponEmpty() {
    }
    /// <summary>
    /// Falling drops the target, stopper and senses; OnHitGround turns senses back on when the
    /// human lands.
    /// </summary>
    public override void OnFall() {
        Character.AfterStepping(false);
        IgnoredByAttacker(false);
        EnableSenses(false);
        Weapon.RemoveTarget();
        Stopper.SetActive(false);
    }
    public override void OnDamage(Parameters param = null) {
        // Damage first interrupts aiming, patrol and the stopper, and records the parameters for
        // OnDamageEnd. The "activate" id also reactivates the game object.
        if (!Frozen && !IgnoreDamages) {
            if (!SensesEnabled) {
                EnableSenses(true);
            }
            StopAimTweens();
            Patroller.Interrupt();
            Stopper.SetActive(false);
            lastDamages = param;
            if (lastDamages != null) {
                if (lastDamages.GetValue<String>("Id") == "activate") {
                    gameObject.SetActive(true);
                }
                switch (lastDamages.GetValue<DamageType>("DamageType")) {
                    case DamageType.None:
                        if (Mover.IsGrounded) {
                            State = BehaviourState.Attacked;
                            Weapon.Idle(true);
                        }
                        break;
                    case DamageType.Fire:
                    // Fire and tank hits make a grounded human sprint unless it is screamed.
                    case DamageType.Tank:
                    case DamageType.TankDash:
                        if (State != BehaviourState.Screamed && Mover.IsGrounded) {
                            Mover.Move(MoveSpeed.Sprint, false);
                        }
                        break;
                    case DamageType.Explosion:
                    case DamageType.Boomer:
                        RestartAlert();
                        Weapon.Idle(true);
                        if (TagsExtentions.HasAnyTags(gameObject, Tag.NoForce) && Mover.IsGrounded) {
                            Mover.Stop(false);
                        }
                        break;
                    case DamageType.Spit:
                        break;
                    default:
                        // Any other damage type puts a grounded human into the attacked state
                        // facing the "Attacker" transform, which these parameters must provide.
                        if (Mover.IsGrounded) {
                            State = BehaviourState.Attacked;
                            Weapon.Idle(true);
                            if(!FleeChangeDirection.Started)
                                Mover.LookToward(lastDamages.GetValue<Transform>("Attacker").position);
                            Mover.Stop(false);
                        }
                        break;
                }
            }
        }
    }
    /// <summary>
    /// Ends the hit reaction. If senses are in use, contamination or spit makes the human flee:
    /// combative humans run toward the attacker, others run away. Other damage ends in the alerted
    /// state.
    /// </summary>
    public void OnDamageEnd() {
        Mover.Stop(false);
        SetIdle();
        EnableSenses(true);
        if (!SensesIgnored) {
            if (lastDamages != null) {
                if (lastDamages.GetValue<String>("Id") == "activate") {
                    gameObject.SetActive(true);
                }
                var attackerPosition = lastDamages.GetValue<Transform>("Attacker").position;
                var damageType = lastDamages.GetValue<DamageType>("DamageType");
                if (damageType == DamageType.Contamination || damageType == DamageType.Spit) {
                    switch (Attitude) {
                        case HumanAttitude.Combative:
                            // Combative breaks out of the switch and still reaches ContinueAlert,
                            // which replaces the Fleeing state that Flee set; neutral and fearful
                            // humans return and stay Fleeing.
                            Flee(attackerPosition, true);
                            break;
                        case HumanAttitude.Neutral:
                        case HumanAttitude.Fearfull:
                            Flee(attackerPosition);
                            return;
                    }
                }
            }
            ContinueAlert();
        }
    }
    public void SetInvincible(bool invincible) {
        Weapon.Aim();
        RestartAlert();
        Health.SetInvincible(invincible);
    }

    #region Death
    /// <summary>
    /// A NullReferenceException is caught and logged, naming the references that were null; steps
    /// after the one that failed are skipped.
    /// </summary>
    public override void OnDie(Parameters param = null) {
        try { 
            AlertReporter.ReportAlertEnd();
            DamageType dmgType = DamageType.None;
            if (param != null) {
                dmgType = param.GetValue<DamageType>("DamageType");
            }
            // Can only turn rising off: a fire death sets it to false, and nothing here sets it
            // back to true.
            RiseOnDeath = RiseOnDeath && AllowRise(dmgType);
            ComponentSingleton<MutationSelector>.Instance.GainDna(AdnGainOnDeath);
            ComponentSingleton<EndGameCondition>.Instance.KillHumanCondition.Kill(this);
            EndGameTarget.KillTarget();
        } catch (NullReferenceException) {
            Debug.LogError("Null ref in Human OnDie on character "+SharedAsset.name+", what's null?! AlertReporter? "+ (AlertReporter==null) + "MutationSelector? "+ (ComponentSingleton<MutationSelector>.Instance==null) + "EndGameCondition? "+ (ComponentSingleton<EndGameCondition>.Instance==null) + "KillHumanCondition? "+ (ComponentSingleton<EndGameCondition>.Instance!=null && ComponentSingleton<EndGameCondition>.Instance.KillHumanCondition==null)+  "EndGameTarget? "+ (EndGameTarget==null));
        }
    }
    /// <summary>
    /// If the level allows rising, every damage type except the listed destructive ones rises;
    /// otherwise only the listed infection-style types do. A bite rises either way; an explosion
    /// rises only where the level allows it.
    /// </summary>
    private bool AllowRise(DamageType dmgType) {
        if (ComponentSingleton<LevelSettings>.Instance.AllowRiseFromTheDead) {
            return dmgType != DamageType.Spikes && dmgType != DamageType.Fire && dmgType != DamageType.Electricity && dmgType != DamageType.Laser && dmgType != DamageType.Plasma && dmgType != DamageType.Ripped && dmgType != DamageType.Squashed;
        } else {
            return dmgType == DamageType.Contamination || dmgType == DamageType.Bite || dmgType == DamageType.Tank || dmgType == DamageType.TankDash ||
                dmgType == DamageType.Crawler || dmgType == DamageType.Spit || dmgType == DamageType.Boomer;
        }
    }
    #endregion
    #region Actions
    public override void Select() {
    }
    public override void DeSelect() {
    }
    public override void Mutate(CharacterMutation mutation) {
        if (Mutation.CanUseMutation(mutation)) {
            StopCurrentAction();
            Mutation.Mutate(mutation);
        }
    }
    public void OnStopperBreak() {
        HumanAnimation.PlayStopperBreak();
    }
    public override void OnScared() {
        Stopper.SetActive(false);
        if (!Frozen) {
            Mover.Stop(false);
        }
        Character.Components.CharacterSignalProxy.SendScared();
    }
    /// <summary>
    /// Freezes or unfreezes, releases any grab, stops, and disables Rage.
    /// </summary>
    public void OnRepulse(bool freeze) {
        Freeze(freeze);
        CancelGrab();
        Mover.Stop(false);
        Rage.enabled = false;
    }
    public override void OnScreamStart(Vector3 screamPosition) {
        // Repeated screams only restart the timer. The first scream drops the target, senses and
        // current action, stores WasMoving, and signals the scream.
        if (!ResistScream) {
            CancelGrab();
            Patroller.Interrupt();
            alertPosition = null;
            Stopper.SetActive(false);
            if (!Frozen) {
                if (State != BehaviourState.Screamed) {
                    Weapon.RemoveTarget();
                    EnableSenses(false);
                    StopCurrentAction();
                    State = BehaviourState.Screamed;
                    ScreamedTimer.Start();
                    SaveMovingState();
                    Mover.Stop(false);
                    Character.Components.CharacterSignalProxy.SendScreamed();
                } else {
                    ScreamedTimer.Start();
                }
            }
        }
    }
    /// <summary>
    /// After a scream, a human that ignores senses goes back to patrol. Otherwise it raises a
    /// sourceless alert, and from idle this means StartAlert plus a relay whose radius is scaled by
    /// AlertRelayRatio.
    /// </summary>
    public override void OnScreamEnd() {
        SetIdle();
        if (SensesIgnored) {
            ResumePatrol();
        }else{
            Character.OnAlert(null, Vector2.zero, AlertRelayRadius);
        }
        EnableSenses(true);
    }
    /// <summary>
    /// Also switches the alert zone, so a human that ignores senses neither receives nor relays
    /// alerts.
    /// </summary>
    public override void IgnoreSenses(bool ignored) {
        base.IgnoreSenses(ignored);
        AlertZone.SetActive(!ignored);
    }

    public override void EnableSenses(bool state) {
        // Does nothing while senses are ignored, so IgnoreSenses overrides every later
        // EnableSenses call.
        if (!SensesIgnored) {
            SensesEnabled = state;
            Climber.Enable(state);
            Weapon.enabled = state;
            Vision.SetActive(state);
            DangerZone.SetActive(state);
            AlertZone.SetActive(state);
        }
    }
    public override void StopCurrentAction() {
        base.StopCurrentAction();
        State = BehaviourState.Idle;
        Weapon.RemoveTarget();
    }
    #endregion
    /// <summary>
    /// Also returns a running continuous alerter to the pool. FleeChangeDirection is not stopped
    /// here; the reset stops it separately.
    /// </summary>
    public void StopAllTimers() {
        AlertedTimer.Stop();
        AlertRelayTimer.Stop();
        if (alerter != null) {
            ComponentSingleton<GamePoolManager>.Instance.Despawn(alerter.transform);
            alerter = null;
        }
        IgnoreHumanAlertTimer.Stop();
        fleeingExplosion = false;
        FleeingTimer.Stop();
        ScaredTimer.Stop();
        FlipTimer.Stop();
        ScreamedTimer.Stop();
        TargetLostTimer.Stop();
    }
    /// <summary>
    /// Unregisters from the end-game condition, then restores defaults through ResetHumanBehaviour.
    /// </summary>
    private void OnDespawned() {
        ComponentSingleton<EndGameCondition>.Instance.KillHumanCondition.Remove(this);
        this.Reset<ResetHumanBehaviour, HumanBehaviour>(this);
    }
    public override BaseComponent.IResetComponent<BaseComponent> Save() {
        ResetHumanBehaviour state = new ResetHumanBehaviour();
        state.Save(this);
        return state;
    }

    /// <summary>
    /// Save stores only the base behaviour state. Reset returns this class's runtime fields,
    /// timers, tweens, flags and components to their spawn defaults.
    /// </summary>
    protected class ResetHumanBehaviour : CharacterBehaviour.ResetCharacterBehaviour, BaseComponent.IResetComponent<HumanBehaviour> {
        public void Save(HumanBehaviour component) {
            base.Save(component);
        }
        public void Reset(HumanBehaviour component) {
            base.Reset(component);
            component.StopAllCoroutines();
            component.StopMovingAttack();
            component.VisionCone.ResetDeviatonAngle();
            component.VisionCone.ResetDirection();
            component.previousDeviationAngle = 0f;
            component.StopAimTweens();
            component.InvertRiseDirection = false;
            component.SetScaredOnAlert = false;
            component.WasMoving = false;
            component.IsGrabbed = false;
            component.cornered = false;
            component.RandomFlipSeed = 0;
            // Runs before alerter is nulled, so a running continuous alerter is despawned rather
            // than dropped.
            component.StopAllTimers();
            component.FleeChangeDirection.Stop();
            component.previousDanger = null;
            component.alertPosition = null;
            component.alerter = null;
            component.EnableSenses(true);
            component.EnableSelection(true);
            component.AlertReporter.IsActive = true;
            component.Capsule.enabled = true;
            component.enabled = true;
            component.HumanAnimation.SetActive(true);
            component.IsVip = false;
            component.Tags.RemoveTags(Tag.Vip);
            component.lastDamages = null;
        }
    }
}
