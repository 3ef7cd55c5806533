/*
 * Drives a 2D character body through a state machine of standing, walking, ledge jumps, scripted
 * jumps, pushes, falls, climbing and stepping, advanced once per physics step in FixedUpdate.
 * Callers such as Move, Jump, ApplyForce, Climb and CanStepOver set the outer MoveableState and an
 * inner MoveState. FixedUpdate then refreshes the grounded flag with an overlap circle, resolves
 * state transitions, and finally displaces the Rigidbody2D according to the MoveState. Gravity
 * scale is switched between 0 and 1 by state, and timers gate how long ground contact is ignored
 * after pushes and jumps and when a lost contact becomes a fall. Collision callbacks end airborne
 * states on floors and report walls, and ResetMoveable restores saved tuning on despawn.
 */
using System;
using Framework.Events;
using UnityEngine;
using UnityEngine.Events;
using Water2DTool;

[SerializeInEditor("Movements")]
public class Moveable : BaseComponent, ICollision2D
{
  private const float StuckCheckTime = 0.2f;

  [SerializeField]
  private Rigidbody2D body;

  [SerializeField]
  private CapsuleCollider2D capsule;

  /// <summary>
  /// Outer state read by FixedUpdate; changed through the State property so PreviousState and the
  /// stuck timer follow, except in ResetMoveable, which writes the field directly.
  /// </summary>
  [SerializeField]
  [ReadOnly]
  private MoveableState state;

  /// <summary>
  /// Picks the displacement applied at the end of FixedUpdate: MovePosition along direction for
  /// Moving (grounded only) and Climbing, or sampling jumpEquation for Pushed.
  /// </summary>
  [SerializeField]
  [ReadOnly]
  private MoveState moveState;

  [ReadOnly]
  [SerializeField]
  private MoveSpeed currentSpeed;

  /// <summary>
  /// Units per second multiplied with direction; set from GetSpeed on a speed change and lowered
  /// step by step by DecelerateTo, so it can differ from the preset for currentSpeed.
  /// </summary>
  [ReadOnly]
  [SerializeField]
  private float currentSpeedValue;

  [ReadOnly(true)]
  [SerializeField]
  private float walkSpeed;

  [ReadOnly(true)]
  [SerializeField]
  private float runSpeed;

  [ReadOnly(true)]
  [SerializeField]
  private float sprintSpeed;

  [ReadOnly(true)]
  [SerializeInEditor("Move On Start")]
  public bool MoveOnStart;

  [SerializeField]
  [ReadOnly]
  private bool isGrounded;

  /// <summary>
  /// Grounded flag of the previous step; with isGrounded it detects the step in which a walker
  /// leaves an edge.
  /// </summary>
  private bool wasGrounded;

  [SerializeField]
  private LayerMask groundLayers;

  [SerializeField]
  private LayerMask projectileLayers;

  [SerializeField]
  private Events events;

  private Transform bodyTransform;

  /// <summary>
  /// Facing vector; the body transform's forward is kept equal to it, so
  /// TransformDirection(Vector3.right) gives the walking direction.
  /// </summary>
  [HideInInspector]
  [SerializeField]
  private Vector3 orientation = Vector3.forward;

  /// <summary>
  /// Lowers the ground-check circle: its center sits at half the capsule width minus SkinWidth
  /// above the body pivot.
  /// </summary>
  [Min(0.01f)]
  public float SkinWidth = 0.05f;

  /// <summary>
  /// Height of the slope probe origin above the pivot and the length of the forward probe offset.
  /// </summary>
  [Range(0f, 1f)]
  public float SlopeDetectOffset = 0.125f;

  /// <summary>
  /// One-slot buffer shared by every instance; filled and read within the same UpdateIsGrounded
  /// call.
  /// </summary>
  private static readonly Collider2D[] CheckGround = new Collider2D[1];

  /// <summary>
  /// Local climbing direction, mostly upward with a small forward part, turned into world space by
  /// bodyTransform.
  /// </summary>
  private static readonly Vector2 ClimbingDirection = new Vector2(0.25f, 1.25f);

  /// <summary>
  /// Only the first of the two slots is read in OnCollisionEnter2D.
  /// </summary>
  private static readonly ContactPoint2D[] Contacts = new ContactPoint2D[2];

  private Timer stuckTimer;

  private Timer ignoreGroundTimer;

  private Timer groundCheckTimer;

  private Timer startFallTimer;

  private Timer pushStartTimer;

  /// <summary>
  /// Body position at the end of the last FixedUpdate; basis for the derived velocity, stuck
  /// detection, the slope probe trigger and jump-fall detection.
  /// </summary>
  private Vector2 previousPosition;

  /// <summary>
  /// When true, a walker that loses ground is not launched as a ledge jump.
  /// </summary>
  private bool tileInFront;

  private const float startFallTimerDuration = 0.2f;

  /// <summary>
  /// Non-null while in water; landings then report zero impact speed.
  /// </summary>
  private Water2D_Simulation water;

  /// <summary>
  /// Captured in OnCreate and written back on every Move call.
  /// </summary>
  private Vector3 localPosition;

  private Vector2 lastDirection;

  private Timer checkGroundTimer;

  /// <summary>
  /// Trajectory sampled while moveState is Pushed; null leaves a Pushed body to physics alone.
  /// </summary>
  private Projectile2DEquation jumpEquation;

  /// <summary>
  /// Seconds along jumpEquation, advanced by fixedDeltaTime each step.
  /// </summary>
  private float jumpTiming;

  /// <summary>
  /// Last sampled trajectory velocity; its vertical magnitude becomes the impact speed in
  /// HitGround.
  /// </summary>
  private Vector2 jumpVelocity;

  private Bounds groundBounds;

  /// <summary>
  /// World-space movement direction; rebuilt from facing, slope probing or climbing, and zeroed by
  /// Stop.
  /// </summary>
  private Vector2 direction = Vector3.zero;

  [SerializeInEditor]
  public MoveSpeed DefaultSpeed { get; set; }

  public bool IsGrounded
  {
    get
    {
      return this.isGrounded;
    }
    set
    {
      this.isGrounded = value;
    }
  }

  public MoveSpeed CurrentSpeed
  {
    get
    {
      return this.currentSpeed;
    }
  }

  public Vector2 Position
  {
    get
    {
      return this.body.position;
    }
  }

  public MoveableState PreviousState { get; private set; }

  public CapsuleCollider2D Capsule
  {
    get
    {
      return this.capsule;
    }
  }

  public bool OnMovingObject { get; private set; }

  [SerializeInEditor]
  [LevelEditorDirection]
  public Vector3 Orientation
  {
    get
    {
      return this.orientation;
    }
    set
    {
      // A zero vector cannot serve as a forward direction, so it is ignored.
      if (!(value != Vector3.zero))
        return;
      // OnDirectionChange fires only when CanExecute holds and the value actually differs;
      // otherwise the transform is updated silently.
      if (this.CanExecute)
      {
        bool changed = this.orientation != value;
        this.bodyTransform.forward = this.orientation = value;
        if (!changed)
          return;
        this.events.OnDirectionChange.Invoke();
      }
      else
        this.bodyTransform.forward = this.orientation = value;
    }
  }

  public MoveableState State
  {
    get
    {
      return this.state;
    }
    private set
    {
      // Only a real change records PreviousState and stops the stuck timer, so PreviousState
      // always holds the last different state.
      if (this.state != value)
      {
        this.PreviousState = this.state;
        this.state = value;
        this.stuckTimer.Stop();
      }
    }
  }

  public Vector2 Direction
  {
    get
    {
      return this.direction;
    }
  }

  public Rigidbody2D Body
  {
    get
    {
      return this.body;
    }
  }

  public LayerMask GroundLayers
  {
    get
    {
      return this.groundLayers;
    }
  }

  protected override void OnCreate()
  {
    // Starts with gravity off and isGrounded true, so the first steps treat the body as standing.
    this.SetGravity(0);
    this.localPosition = this.transform.localPosition;
    this.bodyTransform = this.body.transform;
    this.bodyTransform.forward = this.Orientation;
    this.isGrounded = true;
    this.wasGrounded = false;
    this.previousPosition = this.Position;
  }

  private void OnSpawned()
  {
    // ResetMoveable leaves the body kinematic; spawning makes it dynamic again and sets Start so
    // the next FixedUpdate runs StartMoving.
    this.body.isKinematic = false;
    this.State = MoveableState.Start;
    this.currentSpeed = MoveSpeed.None;
    this.previousPosition = this.Position;
  }

  public void InitSpeeds(float walk, float run, float sprint)
  {
    this.walkSpeed = walk;
    this.runSpeed = run;
    this.sprintSpeed = sprint;
  }

  /// <summary>
  /// Freeze(false) restores gravity 1 and re-enables the component; while disabled, Unity does not
  /// call FixedUpdate.
  /// </summary>
  public void Freeze(bool freeze = true)
  {
    this.Stop();
    this.ResetVelocity();
    this.SetGravity(freeze ? 0 : 1);
    this.enabled = !freeze;
  }

  public void SetTileInFront(bool inFront)
  {
    this.tileInFront = inFront;
  }

  public void Fall()
  {
    this.SetGravity(1);
    this.startFallTimer.Stop();
    this.State = MoveableState.Falling;
    this.moveState = MoveState.Falling;
    this.events.OnFall.Invoke();
    this.events.OnSlopeChange.Invoke(this.direction);
  }

  /// <summary>
  /// Clearing the trajectory stops Pushed sampling, and gravity 1 hands the body back to physics.
  /// </summary>
  public void DisableJump()
  {
    this.pushStartTimer.Stop();
    this.jumpEquation = null;
    this.jumpTiming = 0.0f;
    this.SetGravity(1);
  }

  public void Push()
  {
    // Push keeps the body airborne: pushStartTimer forces isGrounded false while running, and
    // ignoreGroundTimer suspends the edge cases in UpdateIsGrounded.
    this.DisableJump();
    this.pushStartTimer.Start(0.1f);
    this.ignoreGroundTimer.Start(0.075f);
    this.isGrounded = false;
    this.State = MoveableState.Pushed;
    this.moveState = MoveState.Pushed;
    // PreviousState now holds the state before the push, so a body already falling does not raise
    // OnFall twice.
    if (this.PreviousState == MoveableState.Falling)
      return;
    this.events.OnFall.Invoke();
  }

  private void FixedUpdate()
  {
    // Holding states have velocity and gravity zeroed every step, so climbing and stepping move
    // only through MovePosition.
    switch (this.State)
    {
      case MoveableState.Start:
        this.StartMoving();
        break;
      case MoveableState.Stand:
      case MoveableState.Climbing:
      case MoveableState.StartClimbing:
      case MoveableState.Stepping:
        this.ResetVelocity();
        this.SetGravity(0);
        break;
    }
    this.UpdateIsGrounded();
    if (this.isGrounded)
    {
      if (this.moveState != MoveState.Moving)
        this.moveState = MoveState.None;
      switch (this.State)
      {
        case MoveableState.None:
          // None is the landing state set by HitGround; it resolves to Stand or Moving by whether
          // a speed is set.
          this.State = this.currentSpeed == MoveSpeed.None ? MoveableState.Stand : MoveableState.Moving;
          break;
        case MoveableState.Moving:
        case MoveableState.JumpLedge:
          this.State = MoveableState.Moving;
          this.UpdateMoving();
          break;
        case MoveableState.Jumping:
        case MoveableState.JumpFalling:
        case MoveableState.Falling:
        case MoveableState.Pushed:
          // Airborne states land only after ignoreGroundTimer completes; if it is idle it starts
          // with 0.75 s, so landing by overlap alone waits that long, while OnCollisionEnter2D can
          // land sooner.
          if (this.ignoreGroundTimer.IsComplete())
          {
            this.HitGround(0.0f);
            break;
          }
          if (this.ignoreGroundTimer.Started)
            break;
          this.ignoreGroundTimer.Start(0.75f);
          break;
      }
    }
    else if (!this.IsGrounded && this.wasGrounded && (!this.tileInFront && this.State == MoveableState.Moving))
    {
      this.ResetVelocity();
      this.body.AddForce(this.direction * this.currentSpeedValue, ForceMode2D.Impulse);
      this.moveState = MoveState.None;
      this.State = MoveableState.JumpLedge;
    }
    else if (this.State == MoveableState.Jumping)
    {
      // A jump turns into JumpFalling once the push timer is idle or done and the transform has
      // dropped more than 0.1 below last step's position.
      if ((!this.pushStartTimer.Started || this.pushStartTimer.IsComplete()) && this.transform.position.y < this.previousPosition.y - 0.100000001490116)
      {
        this.State = MoveableState.JumpFalling;
        this.events.OnJumpFall.Invoke();
      }
    }
    else if (this.State == MoveableState.Climbing)
    {
      this.SetGravity(0);
      this.direction = (Vector2) this.bodyTransform.TransformDirection((Vector3) Moveable.ClimbingDirection);
      this.moveState = MoveState.Climbing;
    }
    else if (this.startFallTimer.IsComplete() && this.State != MoveableState.Falling && (this.State != MoveableState.Jumping && this.State != MoveableState.JumpFalling))
      this.Fall();
    this.wasGrounded = this.IsGrounded;
    this.ignoreGroundTimer.Update();
    this.UpdateIsStuck();
    // Only grounded walking derives velocity from the displacement below.
    bool moved = false;
    switch (this.moveState)
    {
      case MoveState.Moving:
        if (this.isGrounded)
        {
          // Example: speed 3 with fixedDeltaTime 0.02 moves 0.06 along direction per step.
          this.body.MovePosition(this.body.position + this.direction * this.currentSpeedValue * Time.fixedDeltaTime);
          moved = true;
          break;
        }
        break;
      case MoveState.Climbing:
        this.body.MovePosition(this.body.position + this.direction * this.currentSpeedValue * Time.fixedDeltaTime);
        break;
      case MoveState.Pushed:
        if (this.jumpEquation != null)
        {
          // Position and velocity come from the trajectory at jumpTiming, then time advances by
          // one physics step.
          this.body.MovePosition(this.jumpEquation.GetCoord(this.jumpTiming, false));
          this.body.velocity = this.jumpVelocity = this.jumpEquation.GetVelocity(this.jumpTiming, false);
          this.jumpTiming += Time.fixedDeltaTime;
          break;
        }
        break;
    }
    if (moved)
      this.body.velocity = (this.Position - this.previousPosition) / Time.fixedDeltaTime;
    this.previousPosition = this.Position;
  }

  private void StartMoving()
  {
    this.previousPosition = this.Position;
    // Move with None resolves to DefaultSpeed; otherwise SetSpeed(None, true) forces a Stand.
    if (this.MoveOnStart)
      this.Move(MoveSpeed.None, false);
    else
      this.SetSpeed(MoveSpeed.None, true);
  }

  /// <summary>
  /// Walks along the facing direction with gravity on and, after real horizontal progress, lets
  /// slope probing bend direction.
  /// </summary>
  private void UpdateMoving()
  {
    if (this.moveState == MoveState.Pushed)
      return;
    this.moveState = MoveState.Moving;
    this.SetGravity(1);
    this.direction = (Vector2) this.bodyTransform.TransformDirection(Vector3.right);
    // Probing runs only after at least 0.0075 of horizontal movement since the last step.
    if (Math.Abs(this.Position.x - this.previousPosition.x) >= 0.007500000356692076)
    {
      Vector2 origin = (Vector2) this.bodyTransform.position + Vector2.up * this.SlopeDetectOffset;
      Vector2 frontOffset = this.direction * this.SlopeDetectOffset;
      // Facing right with SlopeDetectOffset 0.125: origin 0.125 above the pivot, front offset
      // (0.125, 0), back offset (0.09375, 0); DetectSlopes may rewrite direction through ref.
      Vector2 backOffset = frontOffset * 0.75f;
      DetectionHelper.DetectSlopes(this.bodyTransform.forward, origin, this.currentSpeed, frontOffset, backOffset, this.GroundLayers, this.capsule, ref this.direction);
      // A changed direction resets velocity and raises OnSlopeChange.
      if (this.lastDirection != this.direction)
      {
        this.ResetVelocity();
        this.events.OnSlopeChange.Invoke(this.direction);
      }
    }
    this.lastDirection = this.direction;
  }

  public void SnapVerticalPosition()
  {
    Vector2 position = this.Body.position;
    // Rounds the vertical position to the nearest whole unit.
    this.Body.position = new Vector2(position.x, Mathf.Round(position.y));
  }

  public void SnapHorizontalPosition()
  {
    Vector2 position = this.Body.position;
    this.Body.position = new Vector2(MathHelper.RoundTo(position.x, 0.5f), position.y);
  }

  /// <summary>
  /// Decides isGrounded for this step; while pushStartTimer runs or in climbing or stepping states
  /// the body always counts as airborne.
  /// </summary>
  public void UpdateIsGrounded()
  {
    this.pushStartTimer.Update();
    if (this.pushStartTimer.Started || this.State == MoveableState.Climbing || (this.State == MoveableState.Stepping || this.State == MoveableState.StartClimbing))
    {
      this.isGrounded = false;
    }
    else
    {
      // Example: capsule width 0.5 gives radius 0.25; with SkinWidth 0.05 the circle center sits
      // 0.2 above the pivot with radius 0.23, so it reaches 0.03 below the pivot.
      float radius = (float) (this.capsule.size.x * 0.5);
      bool isGrounded = Physics2D.OverlapCircleNonAlloc((Vector2) (this.bodyTransform.position + new Vector3(0.0f, radius - this.SkinWidth, 0.0f)), radius - 0.02f, Moveable.CheckGround, (int) this.GroundLayers) >= 1;
      // While ignoreGroundTimer runs, the raw overlap result is used without the two cases below.
      if (!this.ignoreGroundTimer.Started)
      {
        if (!isGrounded && this.isGrounded)
        {
          // On losing contact, unless pushed or falling, a downward ray of 0.9 units snaps the
          // body onto ground below and zeroes vertical velocity; otherwise the 0.2 s fall timer
          // starts.
          if (this.State != MoveableState.Pushed && this.State != MoveableState.Falling && Physics2D.RaycastNonAlloc(this.body.position, Vector2.down, DetectionHelper.CastCheck, 0.9f, (int) this.GroundLayers) > 0)
          {
            this.body.position = DetectionHelper.CastCheck[0].point;
            this.body.velocity = new Vector2(this.body.velocity.x, 0.0f);
            isGrounded = true;
          }
          if (!isGrounded)
            this.startFallTimer.Start(0.2f);
        }
        else if (isGrounded && !this.isGrounded && this.State == MoveableState.Jumping)
        {
          // A landing while Jumping is rejected if the body moves and its pivot is below the
          // ground top plus 0.1, e.g. ground top 2.0 and pivot 2.05.
          Collider2D ground = Moveable.CheckGround[0];
          if (ground == null)
          {
            this.isGrounded = false;
            return;
          }
          this.groundBounds = ground.bounds;
          if (this.Body.velocity.sqrMagnitude > 0.0 && this.groundBounds.max.y + 0.100000001490116 > this.bodyTransform.position.y)
            isGrounded = false;
        }
      }
      this.isGrounded = isGrounded;
    }
  }

  private void HitGround(float velocity)
  {
    // Impact speed: zero in water, else the trajectory's vertical speed, else the argument; it is
    // read before DisableJump clears jumpEquation.
    if (this.water != null)
      velocity = 0.0f;
    else if (this.jumpEquation != null)
      velocity = Math.Abs(this.jumpVelocity.y);
    this.isGrounded = true;
    this.DisableJump();
    this.ResetVelocity();
    this.SetGravity(0);
    this.pushStartTimer.Stop();
    this.moveState = MoveState.None;
    this.State = MoveableState.None;
    this.ignoreGroundTimer.Stop();
    this.startFallTimer.Stop();
    this.events.OnHitGround.Invoke(velocity);
    // Direction returns to plain facing, dropping any slope bend.
    this.direction = (Vector2) this.bodyTransform.TransformDirection(Vector3.right);
    this.events.OnSlopeChange.Invoke(this.direction);
    this.ResetVelocity();
  }

  private void HitWall(Vector2 normal)
  {
    this.events.OnHitWall.Invoke(normal);
    // A wall hit while the push timer still runs keeps the trajectory; later hits cancel it.
    if (this.pushStartTimer.Started && !this.pushStartTimer.IsComplete())
      return;
    this.DisableJump();
  }

  public void ApplyForce(Vector2 force, ForceMode2D forceMode, DamageType damageType)
  {
    // Forces under 0.1 magnitude and bodies tagged NoForce or StaticCharacter are ignored.
    if (force.magnitude < 0.100000001490116 || TagsExtentions.HasAnyTags(this.body, Tag.NoForce | Tag.StaticCharacter))
      return;
    this.enabled = true;
    this.Stop();
    this.SetGravity(1);
    this.Push();
    this.startFallTimer.Stop();
    this.stuckTimer.Stop();
    this.DisableJump();
    // The force acts on a dynamic body with gravity 1 and no trajectory, since Push cleared it.
    this.body.AddForce(force, forceMode);
    this.events.OnApplyForce.Invoke(damageType);
  }

  public void Jump(Projectile2DEquation equation)
  {
    // The 0.25 s push timer keeps isGrounded false during takeoff, so the starting ground cannot
    // end the jump.
    this.pushStartTimer.Start(0.25f);
    this.isGrounded = false;
    this.enabled = true;
    this.SetGravity(1);
    this.ResetVelocity();
    this.State = MoveableState.Jumping;
    this.moveState = MoveState.Pushed;
    this.jumpEquation = equation;
    this.jumpTiming = 0.0f;
    this.direction = (Vector2) this.bodyTransform.TransformDirection(Vector3.right);
    this.events.OnJump.Invoke();
  }

  public void Move(Vector3 dir, MoveSpeed speed = MoveSpeed.None, bool sendMessage = false)
  {
    this.Orientation = dir;
    this.Move(speed, sendMessage);
  }

  public void Move(MoveSpeed speed = MoveSpeed.None, bool sendMessage = false)
  {
    this.enabled = true;
    this.transform.localPosition = this.localPosition;
    if (speed == MoveSpeed.None)
      speed = this.currentSpeed == MoveSpeed.None ? this.DefaultSpeed : this.currentSpeed;
    this.SetGravity(1);
    this.SetSpeed(speed, sendMessage);
  }

  public void SetSpeed(MoveSpeed moveSpeed, bool forceSpeed = false)
  {
    this.enabled = true;
    // Stepping counts as ground; climbing states do not.
    bool onGround = this.IsGrounded && this.State != MoveableState.Climbing && this.State != MoveableState.StartClimbing || this.State == MoveableState.Stepping;
    if (onGround)
      this.State = moveSpeed == MoveSpeed.None ? MoveableState.Stand : (this.State == MoveableState.StartClimbing ? MoveableState.JumpLedge : MoveableState.Moving);
    if (this.State == MoveableState.Stand)
      this.moveState = MoveState.None;
    // Setting the same speed again returns here unless forced, after the state update above.
    if (!forceSpeed && this.currentSpeed == moveSpeed)
      return;
    this.currentSpeedValue = this.GetSpeed(moveSpeed);
    this.currentSpeed = moveSpeed;
    // OnSpeedChange fires only when grounded or climbing.
    if (!onGround && this.State != MoveableState.Climbing)
      return;
    this.events.OnSpeedChange.Invoke();
  }

  public float GetSpeed(MoveSpeed speed)
  {
    switch (speed)
    {
      case MoveSpeed.Walk:
        return this.walkSpeed;
      case MoveSpeed.Run:
        return this.runSpeed;
      case MoveSpeed.Sprint:
        return this.sprintSpeed;
      default:
        // None and any other value give 0.
        return 0.0f;
    }
  }

  public void SetPosition(Vector3 position, bool checkCollision = false)
  {
    // MovePosition moves the body through the physics step; otherwise the transform is teleported.
    if (checkCollision)
    {
      this.body.MovePosition((Vector2) position);
    }
    else
    {
      this.bodyTransform.position = position;
    }
  }

  public void InvertOrientation()
  {
    this.Orientation = this.orientation.Invert();
  }

  /// <summary>
  /// Meant for one call per physics step: from 4 with factor 10 and dt 0.02 each call subtracts
  /// 0.2; at or below the target it clamps and runs onComplete on every such call.
  /// </summary>
  public void DecelerateTo(MoveSpeed targetSpeed, float decelerationFactor, Action onComplete = null)
  {
    float speed = this.GetSpeed(targetSpeed);
    this.currentSpeedValue -= decelerationFactor * Time.fixedDeltaTime;
    if (this.currentSpeedValue > speed)
      return;
    this.currentSpeedValue = speed;
    if (onComplete == null)
      return;
    onComplete();
  }

  /// <summary>
  /// Returns the previous speed; gravity is switched off only when grounded, so an airborne body
  /// keeps falling.
  /// </summary>
  public MoveSpeed Stop(bool sendMessage = false)
  {
    MoveSpeed currentSpeed = this.currentSpeed;
    this.direction = Vector2.zero;
    if (this.IsGrounded)
    {
      this.ResetVelocity();
      this.SetGravity(0);
    }
    this.SetSpeed(MoveSpeed.None, sendMessage);
    return currentSpeed;
  }

  public void StopOnMovingObject(bool moving, float impactVelocity)
  {
    // Ignored when no speed is set; a moving carrier counts as a landing, a still one as a stop.
    if (this.currentSpeed == MoveSpeed.None)
      return;
    this.OnMovingObject = true;
    if (moving)
      this.HitGround(impactVelocity);
    else
      this.Stop(true);
    this.events.OnMovingObject.Invoke(this.OnMovingObject);
  }

  public void EnterWater(Water2D_Simulation water)
  {
    this.water = water;
    // Entering water cancels any jump trajectory.
    if (this.State != MoveableState.Jumping && this.State != MoveableState.JumpFalling)
      return;
    this.DisableJump();
  }

  public void ExitWater()
  {
    if (this.water != null)
      this.water.ExitWater(this.Capsule);
    this.water = null;
  }

  public void ResumeFromMovingObject()
  {
    if (!this.OnMovingObject)
      return;
    this.Move(this.DefaultSpeed, true);
    this.OnMovingObject = false;
    this.events.OnMovingObject.Invoke(this.OnMovingObject);
  }

  public void LookToward(Vector3 targetPosition)
  {
    // Faces +z when the target is to the right, else -z; equal x gives -z.
    this.Orientation = this.bodyTransform.position.x < targetPosition.x ? Vector3.forward : Vector3.back;
  }

  public void LookOpposite(Vector3 targetPosition)
  {
    this.Orientation = this.bodyTransform.position.x > targetPosition.x ? Vector3.forward : Vector3.back;
  }

  public void MoveToward(Vector3 targetPosition, MoveSpeed speed = MoveSpeed.None)
  {
    this.LookToward(targetPosition);
    this.Move(this.Orientation, speed, false);
  }

  public void MoveOpposite(Vector3 targetPosition, MoveSpeed speed = MoveSpeed.None)
  {
    this.LookOpposite(targetPosition);
    this.Move(this.Orientation, speed, false);
  }

  public void Climb()
  {
    // Gravity off and DefaultSpeed forced; FixedUpdate then steers along ClimbingDirection.
    if (this.State == MoveableState.Climbing)
      return;
    this.startFallTimer.Stop();
    this.SetGravity(0);
    this.State = MoveableState.Climbing;
    this.SetSpeed(this.DefaultSpeed, true);
    this.events.OnClimb.Invoke();
  }

  public void CanClimb()
  {
    if (this.State != MoveableState.Climbing && this.State != MoveableState.Stepping && this.State != MoveableState.StartClimbing)
    {
      this.pushStartTimer.Stop();
      this.startFallTimer.Stop();
      this.SetGravity(0);
      this.ResetVelocity();
      // Grounded bodies become StartClimbing, airborne ones Stepping; repeated calls in these
      // states only reset velocity.
      this.State = this.isGrounded ? MoveableState.StartClimbing : MoveableState.Stepping;
      this.events.OnStartClimbing.Invoke();
      this.moveState = MoveState.None;
    }
    else
    {
      if (this.State != MoveableState.StartClimbing && this.State != MoveableState.Stepping)
        return;
      this.ResetVelocity();
    }
  }

  public void CannotClimb()
  {
    if (this.State != MoveableState.Climbing)
      return;
    // Turns around before falling, so the body faces away from the wall.
    this.InvertOrientation();
    this.Fall();
  }

  public void CanStepOver()
  {
    if (this.State == MoveableState.Stepping || this.State == MoveableState.StartClimbing)
      return;
    this.isGrounded = true;
    this.startFallTimer.Stop();
    this.SetGravity(0);
    this.ResetVelocity();
    this.State = MoveableState.Stepping;
    this.events.OnStep.Invoke();
    this.moveState = MoveState.None;
  }

  public void OnCollisionEnter2D(Collision2D collision)
  {
    if (!this.enabled || collision.GetContacts(Moveable.Contacts) == 0)
      return;
    ContactPoint2D contact = Moveable.Contacts[0];
    if (!contact.enabled)
      return;
    // A normal within 60 degrees of up is a floor; anything else is a wall.
    if (Vector2.Dot(contact.normal, Vector2.up) > 0.5)
    {
      // Floors are ignored while the push timer runs, outside airborne or climbing states, or
      // while climbing upward.
      if (!this.pushStartTimer.IsCompleteOrStopped() || this.State != MoveableState.Falling && this.State != MoveableState.Jumping && (this.State != MoveableState.JumpFalling && this.State != MoveableState.Pushed) && this.State != MoveableState.Climbing || this.State == MoveableState.Climbing && this.direction.y > 0.0)
        return;
      this.HitGround(Mathf.Abs(contact.relativeVelocity.y));
    }
    else
    {
      if (this.projectileLayers.ContainsLayer(contact.collider.gameObject.layer))
        return;
      this.HitWall(contact.normal);
    }
  }

  public void OnCollisionExit2D(Collision2D collision)
  {
  }

  public bool IsStuck()
  {
    // Stuck means a moving, climbing or airborne state with less than 0.0075 movement on both axes
    // since the last step.
    if ((this.State == MoveableState.Moving || this.State == MoveableState.Climbing || (this.State == MoveableState.Falling || this.State == MoveableState.JumpFalling) || (this.State == MoveableState.JumpLedge || this.State == MoveableState.Pushed)) && (Math.Abs(this.Position.x - this.previousPosition.x) < 0.007500000356692076 && Math.Abs(this.Position.y - this.previousPosition.y) < 0.007500000356692076))
      return true;
    return false;
  }

  public bool IsClimbing()
  {
    if (this.State != MoveableState.Climbing && this.State != MoveableState.StartClimbing && this.State != MoveableState.WallJumpClimbing)
      return this.State == MoveableState.Stepping;
    return true;
  }

  private void UpdateIsStuck()
  {
    // Skipped while paused or on a moving object; the first stuck step starts a 0.1 s timer, which
    // State changes stop.
    if (Time.timeScale <= 0.0 || this.OnMovingObject || !this.IsStuck())
      return;
    if (!this.stuckTimer.Started)
    {
      this.stuckTimer.Start(0.1f);
    }
    else
    {
      if (!this.stuckTimer.IsComplete())
        return;
      if (this.isGrounded)
        this.events.OnStuck.Invoke();
      else
        this.body.AddForce(UnityEngine.Random.onUnitSphere, ForceMode2D.Impulse);
    }
  }

  public void ResetVelocity()
  {
    this.body.ResetVelocity();
  }

  public void SetGravity(int gravity)
  {
    // Only 0 and 1 are passed in this class.
    this.body.gravityScale = (float) gravity;
  }

  private void OnDespawned()
  {
    this.Reset<Moveable.ResetMoveable, Moveable>(this);
  }

  public override BaseComponent.IResetComponent<BaseComponent> Save()
  {
    Moveable.ResetMoveable resetMoveable = new Moveable.ResetMoveable();
    resetMoveable.Save(this);
    return resetMoveable;
  }

  /// <summary>
  /// Snapshots speeds, SkinWidth and SlopeDetectOffset; Reset restores them, clears runtime state
  /// and leaves the body kinematic in Start until OnSpawned.
  /// </summary>
  protected class ResetMoveable : BaseComponent.ResetBaseComponent, BaseComponent.IResetComponent<Moveable>
  {
    private float walkSpeed;
    private float runSpeed;
    private float sprintSpeed;
    private float skinWidth;
    private float slopeDetectOffset;

    public void Save(Moveable component)
    {
      this.Save((BaseComponent) component);
      this.walkSpeed = component.walkSpeed;
      this.runSpeed = component.runSpeed;
      this.sprintSpeed = component.sprintSpeed;
      this.skinWidth = component.SkinWidth;
      this.slopeDetectOffset = component.SlopeDetectOffset;
    }

    public void Reset(Moveable component)
    {
      this.Reset((BaseComponent) component);
      component.enabled = true;
      component.state = MoveableState.Start;
      component.moveState = MoveState.None;
      component.PreviousState = MoveableState.Start;
      component.previousPosition = Vector2.zero;
      component.isGrounded = true;
      component.wasGrounded = false;
      component.currentSpeed = MoveSpeed.None;
      component.currentSpeedValue = 0.0f;
      component.walkSpeed = this.walkSpeed;
      component.runSpeed = this.runSpeed;
      component.sprintSpeed = this.sprintSpeed;
      component.SkinWidth = this.skinWidth;
      component.SlopeDetectOffset = this.slopeDetectOffset;
      component.ResetVelocity();
      component.DisableJump();
      component.SetGravity(0);
      component.pushStartTimer.Stop();
      component.ignoreGroundTimer.Stop();
      component.stuckTimer.Stop();
      component.startFallTimer.Stop();
      component.orientation = Vector3.zero;
      component.direction = (Vector2) Vector3.zero;
      component.body.gravityScale = 0.0f;
      component.body.isKinematic = true;
      component.capsule.isTrigger = false;
      component.tileInFront = false;
      component.OnMovingObject = false;
      component.ExitWater();
    }
  }

  [Serializable]
  private class Events
  {
    public UnityEvent OnDirectionChange;
    public UnityEvent OnSpeedChange;
    public UnityEvent OnStuck;
    public DamageTypeEvent OnApplyForce;
    public UnityEvent OnFall;
    public FloatEvent OnHitGround;
    public BoolEvent OnMovingObject;
    public Vector2Event OnHitWall;
    public UnityEvent OnStep;
    public UnityEvent OnClimb;
    public UnityEvent OnStartClimbing;
    public UnityEvent OnJump;
    public UnityEvent OnJumpFall;
    public Vector2Event OnSlopeChange;
  }

  private enum MoveState
  {
    None,
    Moving,
    Climbing,
    Pushed,
    Falling,
  }
}
