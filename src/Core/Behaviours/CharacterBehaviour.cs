/*
 * Defines the behaviour states and the abstract base every character behaviour derives from. Each
 * component property reaches through the serialized Character reference. Subclasses answer the
 * abstract event callbacks, while the base implements shared spawning, stepping, climbing and
 * reset logic. Spawning takes two calls: OnSpawn freezes the character, disables selection, senses
 * and the mover, and reads optional parameters; SpawnComplete reverses that and applies any start
 * mutation. On despawn, a ResetCharacterBehaviour snapshot made by Save restores the spawn
 * orientation and clears transient fields.
 */
using System;
using System.Xml.Serialization;
using DG.Tweening;
using UnityEngine;

public enum BehaviourState
{
    Idle,
    Patrolling,
    Aiming,
    Attacking,
    Attacked,
    Falling,
    Landing,
    Moving,
    Scared,
    Screamed,
    Jumping,
    Spitting,
    Mutating,
    Alerted,
    StartAlert,
    Charging,
    Fleeing
}

[Serializable]
public abstract class CharacterBehaviour : BaseBehaviour, ICharacter, ISelection, ISpawnable, IDeserializable
{
    /// <summary>
    /// Backing field for State. Assign through State so that PreviousState and OnStateChanged stay
    /// in step. Only the reset writes it directly.
    /// </summary>
    [SerializeField] [ReadOnly] private BehaviourState state;

    /// <summary>
    /// Every component property below dereferences this, so none of them work until it is assigned.
    /// </summary>
    [SerializeField] private Character character;

    protected Tags Tags;

    public const float HighLandingVelocity = 7f;
    public const float MinLandingVelocity = 2.5f;

    /// <summary>
    /// When true, OnSpawn tags the character IgnoreAttack until SpawnComplete or SetVisible removes
    /// the tag.
    /// </summary>
    public bool CannotAttackOnSpawn = false;

    /// <summary>
    /// IgnoreSenses keeps this in step with the Vision and DangerZone triggers. A value set any
    /// other way reaches the triggers only when OnDeserialized reapplies it.
    /// </summary>
    [SerializeInEditor("Ignore Senses", true, false, false)]
    public bool SensesIgnored { get; set; }

    protected bool SensesEnabled = true;

    public Tag EnemyTag { get; set; }
    public bool AttackIgnored { get; protected set; }

    public Character Character
    {
        get { return this.character; }
    }

    protected AssetComponent Asset
    {
        get { return this.Character.Components.Asset; }
    }

    public Health Health
    {
        get { return this.Character.Components.Health; }
    }

    public Attacker Attacker
    {
        get { return this.Character.Components.Attacker; }
    }

    public Weapon Weapon
    {
        get { return this.Character.Components.Weapon; }
    }

    public Moveable Mover
    {
        get { return this.Character.Components.Mover; }
    }

    public Climber Climber
    {
        get { return this.Character.Components.Climber; }
    }

    public Rigidbody2D Body
    {
        get { return this.Character.Components.Body; }
    }

    public CapsuleCollider2D Capsule
    {
        get { return this.Character.Components.Capsule; }
    }

    public Trigger Vision
    {
        get { return this.Character.Components.Vision; }
    }

    public Rage Rage
    {
        get { return this.Character.Components.Rage; }
    }

    /// <summary>
    /// Assigned in OnCreate. It is null when the vision trigger's detection is not a
    /// RayConeDetection.
    /// </summary>
    public RayConeDetection VisionCone { get; protected set; }

    public Trigger DangerZone
    {
        get { return this.Character.Components.DangerZone; }
    }

    public FallDamage FallDamage
    {
        get { return this.Character.Components.FallDamage; }
    }

    public CharacterSelection Selection
    {
        get { return this.Character.Components.Selection; }
    }

    public Mutation Mutation
    {
        get { return this.Character.Components.Mutation; }
    }

    public EndGameTarget EndGameTarget
    {
        get { return this.Character.Components.EndGameTarget; }
    }

    public CharacterMutation StartMutation { get; set; }

    public Attacker Assailant { get; protected set; }

    public BehaviourState PreviousState { get; private set; }

    public BehaviourState State
    {
        get { return this.state; }

        set
        {
            // Assigning the current state is a no-op. So after Idle, then Moving, then Moving
            // again, PreviousState is still Idle and OnStateChanged has fired only once.
            if (this.state != value)
            {
                this.PreviousState = this.state;
                this.state = value;
                this.OnStateChanged();
            }
        }
    }

    public MoveSpeed DefaultSpeed
    {
        get { return Mover.DefaultSpeed; }
        // Writes straight to the mover, so this changes the mover's own default speed.
        protected set { this.Mover.DefaultSpeed = value; }
    }

    public abstract void InitializeDefaultSpeed();

    /*******************
    * Abstract methods *
    *******************/

    #region Abstract methods

    public abstract void OnSacrificeStart();

    /* Jump */

    public abstract void StartJump();

    public abstract void OnJump();

    public abstract void JumpFall();

    protected abstract void CancelClimb();

    /* Vomit */

    public abstract void StartSpit();

    public abstract void OnSpit();

    public abstract void StopSpit();

    /* Scream */

    public abstract void OnScreamStart(Vector3 screamPosition);

    public abstract void OnScreamEnd();

    /* Senses */

    public abstract void OnScared();

    public abstract void OnMagazineEmpty();

    public abstract void OnWeaponEmpty();

    public abstract void OnDirectionChange();

    public abstract void OnSpeedChange();

    public abstract void OnImminentFall();

    public abstract void OnInteractNearby(GameObject interact);

    public abstract void OnVision(GameObject target);

    public abstract void OnVisionLost(GameObject target);

    public abstract void OnDanger(GameObject dangerGo);

    public abstract void OnWakeUp(GameObject waker);

    public abstract void OnAlert(GameObject alert);

    public abstract void OnAlert(GameObject alert, Vector3 position, float radius);

    public abstract void OnIdle();

    /* Explosion */

    public abstract void WillExplodeNearby(Vector3 position, float radius);

    /* Two level movement */

    public abstract void CanStepOverWall();

    public abstract void OnStuck();

    /* Fall */

    public abstract void OnFall();

    public abstract void OnApplyForce();

    /* Hitted */

    public abstract void OnHitGround(float velocity);

    public abstract void OnHitWall(Vector2 normal);

    public abstract void OnDamage(Parameters lastDamages = null);

    public abstract void OnDie(Parameters param = null);

    public abstract void Mutate(CharacterMutation mutation);

    public abstract void ApplyMutationFromBlocker(CharacterMutation mutation);

    public abstract void OnTargetAcquired();

    public abstract void OnTargetLost();

    public abstract void OnStopAiming();

    public abstract void OnTargetMissed();

    public abstract void OnGrabbed(Transform assailant);

    public abstract void OnAttackStart();

    public abstract void OnAttack();

    public abstract void OnAttackHit();

    public abstract void OnAttackStop();

    public abstract void OnReloaded();

    public abstract void ApplyMutationEffect(CharacterMutation mutation);

    public abstract void OnMutationStart(CharacterMutation mutation, bool playAnimation);

    public abstract void CancelMutationEffect();

    public abstract void Select();

    public abstract void DeSelect();

    public abstract void OnStartPatroll(bool ignoreSenses);

    #endregion

    protected virtual void OnStateChanged()
    {
    }

    protected override void OnCreate()
    {
        this.Tags = this.gameObject.GetComponentSafe<Tags>();
        this.VisionCone = this.Vision.Detection as RayConeDetection;
    }

    public virtual void OnDeserialized()
    {
        // Reapplies the deserialized flag so the vision and danger triggers match it.
        this.IgnoreSenses(SensesIgnored);
    }

    public virtual void OnGameObjectDeserialized()
    {
    }

    /* ************************
     * Virtual methods
     * ************************/

    #region Virtual methods

    /* Init */

    public virtual void Initialize()
    {
        
    }

    public virtual void SetActive(bool active)
    {
        this.AnimationController.SetActive(active);
    }

    public virtual void SetIdle()
    {
        this.State = BehaviourState.Idle;
    }

    public virtual void AfterMutation(bool move)
    {
    }

    public virtual void EnableSenses(bool state)
    {
        this.SensesEnabled = state;
    }

    public virtual void IgnoreSenses(bool ignored = true)
    {
        this.SensesIgnored = ignored;
        
        // Ignoring senses switches off both the vision and danger-zone triggers, whereas
        // EnableSenses only sets a flag.
        this.Vision.SetActive(!this.SensesIgnored);
        this.DangerZone.SetActive(!this.SensesIgnored);
    }
   
    #endregion

    /* ************************
 * Spawn handling
 * ************************/

    #region Spawn handling

    public virtual void OnSpawn(Parameters param = null)
    {
        // The character stays frozen, unselectable and senseless until SpawnComplete runs.
        this.Freeze(true);

        this.EnableSelection(false);
        this.EnableSenses(false);

        if (this.CannotAttackOnSpawn)
        {
            this.IgnoredByAttacker(true);
        }

        // The mover stays disabled until SpawnComplete enables it again.
        this.Mover.enabled = false;

        this.Mover.MoveOnStart = false;

        // Facing forward is the default when no parameters are given. SpawnComplete later applies
        // spawnOrientation, which is right unless set otherwise.
        this.Mover.Orientation = Vector3.forward;

        if (param != null)
        {
            // The mutation is only stored here. SpawnComplete applies it.
            if (param.ContainsKey("mutation"))
            {
                this.StartMutation = param.GetValue<CharacterMutation>("mutation");
            }
            
            // Unlike the other keys, move_on_start and orientation are read without a ContainsKey
            // check.
            bool moveOnStart = param.GetValue<bool>("move_on_start");
            this.Mover.MoveOnStart = moveOnStart;

            this.spawnOrientation = param.GetValue<Vector3>("orientation");

            // The animation orientation lasts only for the spawn. For example, with orientation
            // right and anim_orientation left, the character faces left until SpawnComplete turns
            // it right.
            if (param.ContainsKey("set_anim_orientation") && param.GetValue<bool>("set_anim_orientation"))
                this.Mover.Orientation = param.GetValue<Vector3>("anim_orientation");
            else
            {
                this.Mover.Orientation = this.spawnOrientation;
            }

            if (param.ContainsKey("default_speed"))
            {
                this.DefaultSpeed = param.GetValue<MoveSpeed>("default_speed");
            }
        }
    }

    /// <summary>
    /// Reverses OnSpawn in turn: attackable again, senses on, unfrozen and selectable, spawn
    /// orientation restored and mover enabled.
    /// </summary>
    public virtual void SpawnComplete()
    {
        this.IgnoredByAttacker(false);
        this.EnableSenses(true);
        this.Unfreeze();
        this.Mover.Orientation = this.spawnOrientation;
        this.Mover.enabled = true;
        if (this.StartMutation != null)
        {
            // StartMutation is not cleared here. The reset is what sets it back to null.
            this.Mutation.Mutate(this.StartMutation, false, true);
        }
    }

    public virtual void Unfreeze()
    {
        this.Freeze(false);
        this.EnableSelection(true);
    }

    public virtual void SetVisible()
    {
        this.Unfreeze();
        this.IgnoredByAttacker(false);
    }

    #endregion

    /* ************************
     * Common methods
     * ************************/

    #region Common methods
    
    private Vector3 spawnOrientation = Vector3.right;

    /// <summary>
    /// Keeps AttackIgnored and the IgnoreAttack tag in step, so always change them through this
    /// method.
    /// </summary>
    public void IgnoredByAttacker(bool ignore)
    {
        if (ignore)
        {
            this.AttackIgnored = true;
            this.Tags.AddTags(Tag.IgnoreAttack);
        }
        else
        {
            this.AttackIgnored = false;
            this.Tags.RemoveTags(Tag.IgnoreAttack);
        }
    }

    public void OnMovingObject(bool onMovingObject)
    {
        // A character on a moving object cannot be selected, and becomes selectable again when it
        // leaves.
        this.EnableSelection(!onMovingObject);
    }

    /// <summary>
    /// Same sequence as OnStartClimbing. Senses go off and the current target is dropped, from the
    /// weapon if there is one and otherwise from the attacker. The state becomes Idle without any
    /// attack in progress, and the mover snaps vertically.
    /// </summary>
    public virtual void OnStep()
    {
        this.EnableSenses(false);

        if (this.Weapon != null)
        {
            this.Weapon.RemoveTarget();
        }
        else
        {
            this.Attacker.RemoveTarget();
        }

        this.State = BehaviourState.Idle;
        this.Mover.SnapVerticalPosition();
    }

    public virtual void OnStartClimbing()
    {
        this.EnableSenses(false);

        if (this.Weapon != null)
        {
            this.Weapon.RemoveTarget();
        }
        else
        {
            this.Attacker.RemoveTarget();
        }

        this.State = BehaviourState.Idle;
        this.Mover.SnapVerticalPosition();
    }

    public virtual void OnClimb()
    {
        // Climbing turns senses back on, after OnStartClimbing switched them off.
        this.EnableSenses(true);
    }

    public virtual void AfterStepping(bool move)
    {
        this.EnableSenses(true);

        if (move)
        {
            this.Mover.Move(MoveSpeed.None, true);
            // The ray starts 0.85 above the character and runs 1 unit down, so it only finds
            // ground up to 0.15 below it. For example, at y = 2 it covers 2.85 down to 1.85 and
            // snaps to the first hit.
            Vector2 from = this.transform.position + Vector3.up * 0.85f;

            int count = Physics2D.RaycastNonAlloc(from, Vector2.down, DetectionHelper.CastCheck, 1f,
                this.Mover.GroundLayers);

            if (count > 0)
                this.transform.position = DetectionHelper.CastCheck[0].point;

            // IsGrounded is set even when the raycast hit nothing and the position did not change.
            this.Mover.IsGrounded = true;
        }
    }

    public virtual bool CanAttack()
    {
        // Attacking is possible only while the attacker is aiming or idle.
        return this.Attacker.State == AttackerState.Aiming || this.Attacker.State == AttackerState.Idle;
    }

    public virtual bool CanMove()
    {
        // Every condition must hold: not frozen, grounded, not attacked, screamed at or scared,
        // and the mover either standing or moving.
        return
            !this.Frozen &&
            this.Mover.IsGrounded &&
            this.State != BehaviourState.Attacked &&
            this.State != BehaviourState.Screamed &&
            this.State != BehaviourState.Scared &&
            (this.Mover.State == MoveableState.Stand || this.Mover.State == MoveableState.Moving);
    }

    protected virtual void ApplyFallDamage(float velocity)
    {
        // Only velocities at or above the death threshold kill. Anything lower does nothing here.
        if (velocity >= this.FallDamage.DeathVelocityThreshold)
        {
            this.Health.Kill(this.transform, DamageType.Fall, false, null);
        }
    }

    public virtual void EnableSelection(bool enabled)
    {
        this.Selection.Enable(enabled);
    }
    
    public void InvertOrientation()
    {
        this.Mover.InvertOrientation();
    }

    public void CanClimbWall()
    {
        // Climbing is refused while attacking or being attacked.
        if (this.State != BehaviourState.Attacked && this.State != BehaviourState.Attacking)
        {
            this.Mover.CanClimb();
        }
    }

    public void CannotClimbWall()
    {
        this.Mover.CannotClimb();
    }

    #endregion

    public virtual void SetStatic()
    {
    }

    public virtual void UnsetStatic()
    {
    }

    public virtual void AimToward(float angle, bool speedBased, float setAngleDuration, bool playStartAim,
        bool playDeviations, bool keepAlerted, Range stayDeviationAngle, float deviationDuration,
        bool saveCurrentAngle, Action onComplete = null)
    {
    }

    public virtual void StopAiming(bool playStopAim, bool resetVision)
    {
    }

    /* ************************
     * Reset
     * ************************/

    #region Reset

    protected class ResetCharacterBehaviour : ResetBaseBehaviour, IResetComponent<CharacterBehaviour>
    {
        /// <summary>
        /// Spawn orientation captured by Save and written back by Reset.
        /// </summary>
        private Vector3 spawnOrientation;
        
        public void Save(CharacterBehaviour component)
        {
            base.Save((BaseBehaviour) component);

            this.spawnOrientation = component.spawnOrientation;
        }

        public void Reset(CharacterBehaviour component)
        {
            base.Reset((BaseBehaviour) component);
            
            // Writes the backing field directly, so OnStateChanged is not raised. State and
            // PreviousState both end up as Idle.
            BehaviourState prevState = (component.state = BehaviourState.Idle);
            component.PreviousState = prevState;

            component.Climber.Enable(true);
            component.Assailant = null;
            component.StartMutation = null;
            component.spawnOrientation = this.spawnOrientation;

            // Sets the flag directly and also calls EnableSenses, so any subclass override runs as
            // well.
            component.SensesEnabled = true;
            component.Capsule.isTrigger = false;
            
            component.EnableSenses(true);
            component.EnableSelection(true);
            component.Mover.Freeze(false);

            component.AttackIgnored = false;

            // Matches AttackIgnored = false above, so the flag and the tag agree after a reset.
            component.Tags.RemoveTags(Tag.IgnoreAttack);
        }
    }

    private void OnDespawned()
    {
        // Resets this component through the base helper, using the ResetCharacterBehaviour type.
        this.Reset<ResetCharacterBehaviour, CharacterBehaviour>(this);
    }

    public override IResetComponent<BaseComponent> Save()
    {
        ResetCharacterBehaviour result = new ResetCharacterBehaviour();
        // The snapshot holds the base behaviour state plus spawnOrientation, which is the only
        // field this class adds to it.
        result.Save(this);
        return result;
    }

    #endregion
}
