/*
 * Drives a character along a chain of patrol waypoints as a state machine, and lets the level
 * editor build and relink that chain. Update reads the state: Starting calls Continue, Following
 * and Resuming call FollowPath, Canceling polls the cancel timer, and Acting runs the current
 * waypoint's actions. Continue picks the next waypoint (forward, backward while backtracking, or
 * wrapping in a loop) and starts a move through the Mover; FollowPath detects arrival and hands
 * off to Act, whose Done result leads back into Continue. Interrupt and Pause record where the
 * patrol was in interruptedState, and Resume uses it with resumeMode to choose where to go back
 * to. The editor methods keep the waypoints' Previous/Next links and a set of waypoint tile
 * indices in step, and ResetPatroller clears the runtime state on despawn.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using DG.Tweening;
using Rotorz.Tile;
using UnityEngine;
using Vectrosity;
using Object = UnityEngine.Object;

[DisallowMultipleComponent]
[SerializeInEditor(null, true, true, false)]
public sealed class Patroller : BaseComponent, IActivable, IDeserializable, IEditorUpdate
{
  /// <summary>
  /// Raises both ends of the stairs linecast in ShouldUseStairs by one unit in y.
  /// </summary>
  private static readonly Vector3 stairsDetectionOffset = new Vector3(0, 1);

  [SerializeField] private Character character;
  [SerializeField] private GameObject root;

  /// <summary>
  /// Update acts only on Starting, Following, Resuming, Canceling and Acting; the other states stay
  /// idle until a signal or callback changes them (Pushed waits for OnHitGround; Paused and
  /// Interrupted wait for StartPatrol or Resume).
  /// </summary>
  public enum PatrolState
  {
    Disabled,
    Starting,
    Following,
    Pushed,
    Acting,
    Paused,
    Interrupted,
    Resuming,
    Canceling,
    Completed
  }

  public Vector2 DialogueOffset;

  [SerializeField]
  [ReadOnly]
  private PatrolState state;

  [SerializeField] private LayerMask stairsLayers;

  [SerializeField]
  [SerializeInEditor("Start Type")] private StartType startType;
  public enum StartType { Automatic, Manual }

  [SerializeInEditor("Set Inactive")] private bool startInactive;

  [SerializeInEditor("Ignore Senses On Start")] private bool ignoreSensesOnStart;

  [SerializeInEditor("Move Speed")] private MoveSpeed moveSpeed = MoveSpeed.Walk;

  [SerializeField]
  [SerializeInEditor("Loop Patrol")]
  private bool loop;
  /// <summary>
  /// With loop set and loopMode Loop, OnDeserialized links the last waypoint back to the first so
  /// the chain circles; with loop set and another mode, SetNextWaypoint flips isBacktracking at
  /// each end; with loop unset the patrol completes at the last waypoint.
  /// </summary>
  [SerializeField]
  [SerializeInEditor("Loop Patrol")]
  private LoopMode loopMode;

  [SerializeField]
  [SerializeInEditor("Allow Resume")]
  private bool allowResume = true;

  [SerializeInEditor("Resume From Next Waypoint")]
  private ResumeMode resumeMode;

  [SerializeInEditor("Resume Speed")]
  private MoveSpeed resumeSpeed = MoveSpeed.Walk;

  [SerializeField]
  [SerializeInEditor("Enable Senses On Interrupt")]
  private bool enableSensesOnInterrupt = true;

  /// <summary>
  /// While true, GetNextWaypoint follows PreviousWaypoint links instead of NextWaypoint.
  /// </summary>
  [SerializeField]
  [ReadOnly]
  private bool isBacktracking;

  [SerializeInEditor("Canceled Patrol Timeout")]
  [SerializeField]
  private Timer cancelTimeout;

  [SerializeInEditor]
  private List<PatrolWaypoint> waypoints = new List<PatrolWaypoint>();

  public enum ResumeMode
  {
    CurrentWaypoint,
    NextWaypoint,
    LastWaypoint
  }

  /// <summary>
  /// State saved by the last Interrupt; -1 lies outside the enum and means nothing recorded. Resume
  /// in CurrentWaypoint mode reads it.
  /// </summary>
  private PatrolState interruptedState = (PatrolState)(-1);

  [SerializeInEditor("Edit Waypoints")]
  [LevelEditorButton("EditWaypoints")]
  private bool editing;

  /// <summary>
  /// Set only by InitPatrol and cleared by ResetPatroller; Update and StopPatrol do nothing until
  /// it is set.
  /// </summary>
  private bool started;

  public Dialogue CurrentDialogue;

  private PatrolWaypoint currentWaypoint;
  private PatrolWaypoint nextWaypoint;

  /// <summary>
  /// Number of OnStuck calls per tile while Resuming.
  /// </summary>
  private readonly Dictionary<TileIndex, int> stuckedCounts = new Dictionary<TileIndex, int>(TileIndex.EqualityComparer);

  /// <summary>
  /// Squared distance from the previous HasReachedWaypoint check while inside its range. Setting it
  /// to -1 makes the next grounded, in-range check report arrival, because any distance exceeds -1.
  /// </summary>
  private float lastDist = float.PositiveInfinity;

  /// <summary>
  /// A stairs notice from InformStairsOnWaypoint, used once by CheckStairs after the next move
  /// starts. stairsDetected holds a single slot, so the linecast keeps only its first hit.
  /// </summary>
  private bool informStairs;
  private StairBehaviour stairsController;
  private readonly RaycastHit2D[] stairsDetected = new RaycastHit2D[1];

  private bool isActive;

  public Voice Voice;
  private PatrolEditor patrolEditor;

  /// <summary>
  /// Tile indices of waypoint positions, used by IsWaypointAtPosition and rebuilt in OnEditorOpen.
  /// </summary>
  private readonly HashSet<TileIndex> waypointPositions = new HashSet<TileIndex>(TileIndex.EqualityComparer);

  public PatrolState State
  {
    get { return state; }
  }

  [SerializeInEditor]
  public bool IsActive
  {
    get { return isActive; }
    set { isActive = value; }
  }

  public bool Loop
  {
    get { return loop; }
  }

  public bool IsBacktracking
  {
    get { return isBacktracking; }
    set { isBacktracking = value; }
  }

  public PatrolWaypoint CurrentWaypoint
  {
    get { return currentWaypoint; }
  }

  public List<PatrolWaypoint> Waypoints
  {
    get { return waypoints; }
  }

  public bool InformStairs
  {
    get { return informStairs; }
  }

  public MoveSpeed MoveSpeed
  {
    get { return moveSpeed; }
  }

  public GameObject Root
  {
    get { return root; }
  }

  public Character Character
  {
    get { return character; }
  }

  public Moveable Mover
  {
    get { return character.Components.Mover; }
  }

  public BaseAnimationController Animator
  {
    get { return character.AnimationController; }
  }

  public bool IsTeleporting { get; set; }
  
  /// <summary>
  /// Skipped in edit mode, so the editor keeps the open chain; at runtime it overwrites the last
  /// waypoint's NextWaypoint, either closing the loop or ending the chain.
  /// </summary>
  public void OnDeserialized()
  {
    if (Execution.SceneMode == Execution.Mode.Edition)
    {
      return;
    }

    PatrolWaypoint last = GetLastWaypoint();
    if (last != null)
    {
      last.NextWaypoint = loop && loopMode == LoopMode.Loop ? Waypoints[0] : null;
    }
  }

  /// <summary>
  /// Action owners are wired before any check, so they are set even on an inactive patroller. The
  /// first waypoint is then pinned to the character's current position, and the patrol is either
  /// deactivated or started at once.
  /// </summary>
  public void OnGameObjectDeserialized()
  {
    for (int i = 0; i < waypoints.Count; i++)
    {
      PatrolWaypoint waypoint = waypoints[i];
      for (int j = 0; j < waypoint.Actions.Count; j++)
      {
        waypoint.Actions[j].Patroller = this;
      }
    }

    if (!CanExecute || !IsActive)
    {
      return;
    }

    if (waypoints != null && waypoints.Count > 0)
    {
      waypoints[0].Position = Mover.Position;
    }

    if (startInactive)
    {
      SetActive(false);
      return;
    }

    if (startType == StartType.Automatic)
    {
      StartPatrol();
    }
  }

  [SignalReceiver]
  public void StartPatrol()
  {
    if (!IsActive)
    {
      Debug.LogWarningFormat("Cannot start patrol on deactivated patroller: {0}, id: {1}", Root.name, Identifier.GetGameObjectId(gameObject));
      return;
    }

    if (!started)
    {
      InitPatrol();
      return;
    }

    if (State == PatrolState.Paused || State == PatrolState.Interrupted)
    {
      if (Resume(true))
      {
        Character.OnStartPatroll(ignoreSensesOnStart);
      }
    }
  }

  [SignalReceiver]
  public void StopPatrol()
  {
    if (started && enabled)
    {
      Pause();
    }
  }

  [SignalReceiver]
  public void SetAlerted()
  {
    StopPatrol();
    Character.Behaviour.IgnoreSenses(false);
    Character.OnAlert(gameObject);
  }

  [SignalReceiver]
  public void GoToNextWaypoint()
  {
    if (state == PatrolState.Disabled || state == PatrolState.Canceling || state == PatrolState.Paused)
    {
      return;
    }

    Character.Behaviour.SetIdle();
    if (currentWaypoint != null)
    {
      currentWaypoint.ResetActionState();
    }

    nextWaypoint = null;
    Continue();
  }

  [SignalReceiver]
  public void GoToNextActionsSection()
  {
    if (currentWaypoint == null)
    {
      return;
    }

    currentWaypoint.GoToNextSection();
  }

  [SignalReceiver]
  public void GoToPreviousActionsSection()
  {
    if (currentWaypoint == null)
    {
      return;
    }

    currentWaypoint.GoToPreviousSection();
  }

  [SignalReceiver]
  public void EnableSenses()
  {
    Character.Behaviour.SetIdle();
    Character.Behaviour.IgnoreSenses(false);
  }

  [SignalReceiver]
  public void DisableSenses()
  {
    Character.Behaviour.SetIdle();
    Character.Behaviour.IgnoreSenses(true);
  }

  [SignalReceiver]
  public void SetActive()
  {
    SetActive(true);
  }

  [SignalReceiver]
  public void SetInactive()
  {
    SetActive(false);
  }
  
  [SignalReceiver]
  public void ToggleActivation()
  {
    // Toggles on the component's enabled flag, not on IsActive.
    SetActive(!enabled);
  }

  /// <summary>
  /// Sets the character behaviour's active flag and this component's enabled flag, which gates
  /// Update; IsActive is a separate flag and stays unchanged.
  /// </summary>
  public void SetActive(bool active)
  {
    Character.Behaviour.SetActive(active);
    if (active && !enabled)
    {
      Act();
    }

    enabled = active;
  }

  public void SetRendererActive(bool active)
  {
    Character.AnimationController.SetActive(active);
  }

  /// <summary>
  /// Enables only when there is a route: at least one waypoint, and a lone waypoint must carry
  /// actions. One waypoint with no actions leaves the patroller Disabled. The renderer hidden here
  /// is shown again by the first FollowPath.
  /// </summary>
  private void InitPatrol()
  {
    enabled = IsActive && waypoints.Count > 0 && (Waypoints.Count != 1 || Waypoints[0].Actions.Count != 0);
    if (enabled)
    {
      started = true;
      Character.Behaviour.SetActive(true);
      SetRendererActive(false);
      Character.OnStartPatroll(ignoreSensesOnStart);
      Continue();
      return;
    }

    state = PatrolState.Disabled;
  }

  private void Update()
  {
    if (!started || !enabled)
    {
      return;
    }

    switch (state)
    {
      case PatrolState.Starting:
        Continue();
        return;

      case PatrolState.Following:
      case PatrolState.Resuming:
        FollowPath();
        return;

      case PatrolState.Canceling:
        CheckCancel();
        return;

      case PatrolState.Acting:
        Act();
        return;
    }
  }

  /// <summary>
  /// Sets Starting first, so that when nothing else changes the state, Update calls Continue again
  /// next frame. If the next waypoint is the current one (a single looping waypoint), its actions
  /// run in place; with no actions the state stays Starting. If no next waypoint exists, Stop marks
  /// the patrol Completed.
  /// </summary>
  private void Continue()
  {
    state = PatrolState.Starting;

    Animator.EnableAnimationEvents(true);

    if (nextWaypoint == null)
    {
      SetNextWaypoint();
    }

    if (nextWaypoint != null)
    {
      if (Equals(CurrentWaypoint, nextWaypoint))
      {
        if (CurrentWaypoint.Actions.Count > 0)
        {
          Act();
        }
      }
      else
      {
        if (MoveToNextWaypoint(moveSpeed))
        {
          // The character is already on the target, so lastDist is armed to make FollowPath report
          // arrival on its next check.
          lastDist = -1;
        }

        CheckStairs();
      }
    }
    else
    {
      Stop();
    }
  }

  /// <summary>
  /// Update does nothing in Pushed; OnHitGround resumes the patrol.
  /// </summary>
  public void Push()
  {
    Mover.Push();
    state = PatrolState.Pushed;
  }

  /// <summary>
  /// Uses a pending stairs notice once: the linecast in ShouldUseStairs decides whether the capsule
  /// collides with the stairs, and then the notice is cleared.
  /// </summary>
  private void CheckStairs()
  {
    if (InformStairs)
    {
      bool isOnStairs = ShouldUseStairs(stairsController.RelativePosition, stairsController.WorldPosition.position);
      stairsController.IgnoreCollision(Mover.Capsule, !isOnStairs);
      stairsController = null;
      informStairs = false;
    }
  }

  private void Stop()
  {
    Mover.Stop(true);
    state = PatrolState.Completed;
  }

  /// <summary>
  /// Starts the timeout only once; CheckCancel then stops the patrol when the timeout completes.
  /// </summary>
  private void Cancel()
  {
    if (!cancelTimeout.Started)
    {
      cancelTimeout.Start();
      state = PatrolState.Canceling;
    }
  }

  private void CheckCancel()
  {
    if (cancelTimeout.IsComplete())
    {
      Stop();
    }
  }

  /// <summary>
  /// On arrival, the reached waypoint becomes current, the character is snapped onto it and its
  /// actions start. If the Mover has stood still short of the target, arming lastDist makes the
  /// next in-range check count as arrival.
  /// </summary>
  private void FollowPath()
  {
    SetRendererActive(true);

    if (HasReachedWaypoint())
    {
      nextWaypoint.ResetActionState();
      if (currentWaypoint != null)
      {
        currentWaypoint.ResetActionState();
      }

      currentWaypoint = nextWaypoint;
      nextWaypoint = null;
      
      Mover.SetPosition(currentWaypoint.Position, true);
      Act();
    }
    else if (Mover.State == MoveableState.Stand)
    {
      lastDist = -1;
    }
  }
  
  /// <summary>
  /// Counts only while Resuming. Each tile is counted separately: the first stuck at a tile only
  /// counts it, and the second at the same tile cancels the patrol through the timeout.
  /// </summary>
  public void OnStuck()
  {
    if (state != PatrolState.Resuming)
    {
      return;
    }

    Animator.EnableAnimationEvents(true);
    TileIndex stuckedPosition = GetTilePosition(Mover.Position);
    if (!stuckedCounts.ContainsKey(stuckedPosition))
    {
      stuckedCounts.Add(stuckedPosition, 0);
    }

    if (++stuckedCounts[stuckedPosition] >= 2)
    {
      Cancel();
    }
  }

  private TileIndex GetTilePosition(Vector3 position)
  {
    return TilesDetection.GameplayTileSystem.ClosestTileIndexFromWorld(position);
  }

  /// <summary>
  /// Done resets the waypoint and continues; Acting calls Act again at once, so several finished
  /// actions can run in one frame; DelayActing stops the Mover and leaves the state Acting, so
  /// Update calls Act again next frame. Any exception is logged and interrupts the patrol.
  /// </summary>
  private void Act()
  {
    try
    {
      if (!enabled || currentWaypoint == null)
      {
        return;
      }

      state = PatrolState.Acting;
      PatrolWaypoint.ActResult act = CurrentWaypoint.Act(this);
      switch (act)
      {
        case PatrolWaypoint.ActResult.Done:
          currentWaypoint.ResetActionState();
          // After acting in place the target must be advanced, or Continue would find current
          // equal to next and run the same actions again.
          if (Equals(currentWaypoint, nextWaypoint))
          {
            SetNextWaypoint();
          }

          Continue();
          break;

        case PatrolWaypoint.ActResult.Acting:
          Act();
          return;

        case PatrolWaypoint.ActResult.DelayActing:
          Mover.Stop(false);
          break;
      }
    }
    catch (System.Exception e)
    {
      Debug.LogError(e.Message + " in level " + LevelManager.CurrentLevel.Name);
      Interrupt();
    }
  }

  public void Interrupt()
  {
    Interrupt(false);
  }

  /// <summary>
  /// Pause may replace an earlier Interrupted state, and the Mover is stopped after the state
  /// change.
  /// </summary>
  public void Pause()
  {
    if (State != PatrolState.Paused)
    {
      Interrupt(true);
      Mover.Stop(true);
    }
  }

  /// <summary>
  /// A repeated plain interrupt is ignored, so interruptedState is not overwritten with
  /// Interrupted. With allowResume off the state becomes Disabled, which Resume and StartPatrol do
  /// not leave.
  /// </summary>
  private void Interrupt(bool pause)
  {
    if (state == PatrolState.Disabled || State == PatrolState.Paused)
    {
      return;
    }

    if (!pause && state == PatrolState.Interrupted)
    {
      return;
    }
    
    Animator.EnableAnimationEvents(true);
    interruptedState = state;
    state = allowResume ? (pause ? PatrolState.Paused : PatrolState.Interrupted) : PatrolState.Disabled;
    
    if(enableSensesOnInterrupt)
    { 
      character.Behaviour.SensesIgnored = false;
      character.Behaviour.EnableSenses(true);
    }

    if (currentWaypoint != null)
    {
      currentWaypoint.InterrupActing();
    }

    if (CurrentDialogue != null)
    {
      CurrentDialogue.Hide();
    }
  }

  /// <summary>
  /// From Pushed the patrol resumes first; then the move toward any pending waypoint is issued
  /// again, also right after that resume.
  /// </summary>
  public void OnHitGround()
  {
    if (state == PatrolState.Pushed)
    {
      Resume();
    }

    if (nextWaypoint != null)
    {
      MoveToNextWaypoint(moveSpeed);
    }
  }

  public void Resume()
  {
    Resume(false);
  }

  /// <summary>
  /// Returns false with no waypoints, when resuming is disallowed and this is not a pause, or when
  /// already Disabled or Resuming. If there is no current waypoint, the first waypoint becomes
  /// current. A pause goes back to Following; an interrupt uses Resuming, where OnStuck counting
  /// applies.
  /// </summary>
  private bool Resume(bool paused)
  {
    if (waypoints.Count == 0 || (!allowResume && !paused))
    {
      state = PatrolState.Disabled;
      return false;
    }

    if (state == PatrolState.Disabled || state == PatrolState.Resuming)
    {
      return false;
    }

    Animator.EnableAnimationEvents(true);

    if (currentWaypoint == null)
    {
      currentWaypoint = waypoints[0];
    }

    MoveSpeed speed = resumeSpeed;
    switch (resumeMode)
    {
      case ResumeMode.CurrentWaypoint:
        // If the interrupt came mid-walk, the walk toward the waypoint after the current one
        // continues; otherwise the character returns to the current waypoint and runs its actions
        // again on arrival.
        nextWaypoint = interruptedState == PatrolState.Following ? GetNextWaypoint() : currentWaypoint;
        break;

      case ResumeMode.NextWaypoint:
        nextWaypoint = GetNextWaypoint();
        break;
      
      case ResumeMode.LastWaypoint:
        nextWaypoint = GetLastWaypoint();
        break;
    }

    if (nextWaypoint == null)
    {
      state = PatrolState.Completed;
    }
    else if (MoveToNextWaypoint(speed))
    {
      currentWaypoint = nextWaypoint;
      Act();
    }
    else
    {
      state = paused ? PatrolState.Following : PatrolState.Resuming;
    }

    return true;
  }

  private PatrolWaypoint GetLastWaypoint()
  {
    if (waypoints.Count > 0)
    {
      return waypoints[waypoints.Count - 1];
    }

    return null;
  }

  /// <summary>
  /// Always sets Following. The current waypoint's own MoveSpeed replaces the given speed unless it
  /// is Defined. Within 0.1 units the character is snapped onto the target and true is returned. No
  /// move is issued while climbing, and nextWaypoint must be non-null.
  /// </summary>
  private bool MoveToNextWaypoint(MoveSpeed speed)
  {
    state = PatrolState.Following;
    
    if (waypoints.Count > 0)
    {
      if (currentWaypoint != null)
      {
        speed = currentWaypoint.MoveSpeed != MoveSpeed.Defined ? currentWaypoint.MoveSpeed : speed;
      }

      if (Vector2.Distance(nextWaypoint.Position, Mover.Position) > 0.1f)
      {
        if (Mover.State != MoveableState.Climbing && Mover.State != MoveableState.StartClimbing)
        {
          Mover.MoveToward(nextWaypoint.Position, speed);
        }
      }
      else
      {
        Mover.SetPosition(nextWaypoint.Position, true);
        return true;
      }
    }

    return false;
  }

  /// <summary>
  /// Jumps onto the next waypoint without walking, without making it current; the armed lastDist
  /// lets FollowPath register arrival on its next in-range check.
  /// </summary>
  public bool TeleportToNextWaypoint()
  {
    nextWaypoint = GetNextWaypoint();
    if (nextWaypoint != null)
    {
      lastDist = -1;
      Mover.SetPosition(nextWaypoint.Position, false);
      return true;
    }

    return false;
  }

  /// <summary>
  /// Example with A, B, C and loop set but no wraparound link: at C the forward link is null, so
  /// isBacktracking flips and the target becomes B; back at A, which has no previous link, it flips
  /// again and B is next. Without loop, a null target makes Continue stop the patrol.
  /// </summary>
  public void SetNextWaypoint()
  {
    if (currentWaypoint == null)
    {
      nextWaypoint = waypoints.Count > 0 ? waypoints[0] : null;
    }
    else
    {
      // loop has to be validated first so else a backtrack will occur before patrol start
      if (Loop && GetNextWaypoint() == null)
      {
        isBacktracking = !isBacktracking;
      }

      nextWaypoint = GetNextWaypoint();
    }
  }

  /// <summary>
  /// A single waypoint with Loop returns itself, so its actions repeat in place.
  /// </summary>
  public PatrolWaypoint GetNextWaypoint()
  {
    if (currentWaypoint == null)
    {
      if (waypoints.Count > 0)
      {
        return waypoints[0];
      }
    }
    else
    {
      if (waypoints.Count == 1 && Loop)
      {
        return currentWaypoint;
      }

      if (waypoints.Count > 0)
      {
        if (!isBacktracking)
        {
          return currentWaypoint.NextWaypoint;
        }

        // backtracking
        return currentWaypoint.PreviousWaypoint;
      }
    }

    return null;
  }

  /// <summary>
  /// Requires the Mover to be grounded and within 0.5 units of the target vertically. Inside a
  /// squared distance of 2, arrival is reported when the distance starts to grow again, meaning the
  /// closest point has been passed. For example, squared distances 1.5, 0.6, 0.2, 0.3 report
  /// arrival at 0.3.
  /// </summary>
  public bool HasReachedWaypoint()
  {
    if (!Mover.IsGrounded || !nextWaypoint.Position.y.AlmostEquals(Mover.Position.y, 0.5f))
    {
      lastDist = float.MaxValue;
      return false;
    }

    float sqrDist = ((Vector2)nextWaypoint.Position - Mover.Position).sqrMagnitude;

    if (sqrDist < 2f)
    {
      if (sqrDist > lastDist)
      {
        lastDist = float.MaxValue;
        return true;
      }

      lastDist = sqrDist;
    }
    else
    {
      lastDist = float.MaxValue;
    }

    return false;
  }

  public void InformStairsOnWaypoint(StairBehaviour stairs)
  {
    informStairs = true;
    stairsController = stairs;
  }

  /// <summary>
  /// Only an enabled patroller that is currently walking may use stairs.
  /// </summary>
  public bool CanUseStairs()
  {
    return enabled && State == PatrolState.Following;
  }

  /// <summary>
  /// GetNextWaypoint must return a waypoint here; positions are compared with a 0.0001 tolerance.
  /// </summary>
  public bool IsWaypointOnStairs(Vector3 stairPosition)
  {
    return GetNextWaypoint().Position.AlmostEquals(stairPosition, 0.0001f);
  }

  /// <summary>
  /// Check if the waypoint in the given position has collision against stairs
  /// </summary>
  /// <param name="stairPosition">Position of the waypoint</param>
  public bool ShouldUseStairs(StairPosition stairPosition, Vector3 collisionCheckStart)
  {
    // The next waypoint is read fresh here, separately from the nextWaypoint field.
    PatrolWaypoint nextWaypoint = GetNextWaypoint();

    if (nextWaypoint == null)
    {
      return false;
    }

    bool isBottomPos = stairPosition == StairPosition.Bottom;
    // The line runs from the raised check start to the raised next waypoint, against stairsLayers
    // only.
    int hits = Physics2D.LinecastNonAlloc(collisionCheckStart + stairsDetectionOffset, nextWaypoint.Position + stairsDetectionOffset, stairsDetected, stairsLayers);

    // From the bottom of the stairs, use them when nothing blocks the line or the first hit faces
    // straight down; from elsewhere, when nothing blocks or the hit surface is neither flat up nor
    // flat down.
    if (isBottomPos)
    {
      return hits == 0 || hits > 0 && stairsDetected[0].normal == Vector2.down;
    }
    
    if (hits == 0)
    {
      return true;
    }
    
    Vector2 normal = stairsDetected[0].normal;
    return normal != Vector2.up && normal != Vector2.down;
  }

  /// <summary>
  /// Keeps the first waypoint on the character when it is dragged in the editor, as
  /// OnGameObjectDeserialized does at load.
  /// </summary>
  private void ObjectMovedInEditor(Vector3 previousPosition)
  {
    if (waypoints.Count > 0)
    {
      waypoints[0].Position = Mover.Position;
    }
  }
  
  /// <summary>
  /// Rebuilds the tile set and renames waypoints by their list index, which also corrects names
  /// given by CreateWaypoint.
  /// </summary>
  public void OnEditorOpen()
  {
    editing = false;
    waypointPositions.Clear();

    for (int i = 0; i < Waypoints.Count; i++)
    {
      var waypoint = Waypoints[i];
      waypoint.Patroller = this;
      waypoint.Parent = gameObject;
      waypoint.Name = Root.name.CapitalizeFirst() + " Waypoint " + i;
      waypointPositions.Add(TilesDetection.GetTileIndex(waypoint.Position));
    }
  }

  public void OnEditorUpdate()
  {
  }

  public void OnEditorClose()
  {
    if (patrolEditor != null)
    {
      patrolEditor.Close();
      patrolEditor.enabled = editing = false;
    }
  }

  /// <summary>
  /// Toggled by the level editor button; the PatrolEditor component is fetched on first use and
  /// reused.
  /// </summary>
  private void EditWaypoints()
  {
    if (!editing)
    {
      if (patrolEditor == null)
      {
        patrolEditor = gameObject.GetComponentSafe<PatrolEditor>();
      }

      patrolEditor.Open(this);
      editing = true;
    }
    else
    {
      editing = false;
      patrolEditor.Close();
    }
  }

  /// <summary>
  /// Compares tile indices, so any position inside a waypoint's tile matches.
  /// </summary>
  public bool IsWaypointAtPosition(Vector3 position)
  {
    return waypointPositions.Contains(TilesDetection.GetTileIndex(position));
  }

  public PatrolWaypoint AddWaypoint(Vector3 position)
  {
    PatrolWaypoint waypoint = CreateWaypoint(position, waypoints.Count);
    waypoints.Add(waypoint);

    return waypoint;
  }

  /// <summary>
  /// Only adds the new tile. The old one is dropped by EditWaypoint, which must therefore be called
  /// first, while the waypoint is still at its old position.
  /// </summary>
  public void MoveWaypoint(PatrolWaypoint waypoint, Vector3 position)
  {
    waypoint.Position = position;
    waypointPositions.Add(TilesDetection.GetTileIndex(position));
  }

  public void EditWaypoint(PatrolWaypoint waypoint)
  {
    waypointPositions.Remove(TilesDetection.GetTileIndex(waypoint.Position));
  }

  /// <summary>
  /// Unlinks the waypoint from its neighbours and drops its tile; returns false when the waypoint
  /// is not in the list.
  /// </summary>
  public bool DeleteWaypoint(PatrolWaypoint waypoint)
  {
    int index = waypoints.IndexOf(waypoint);
    if (waypoints.IsIndexValid(index))
    {
      waypoint.Unlink();
      waypointPositions.Remove(TilesDetection.GetTileIndex(waypoint.Position));
      return waypoints.Remove(waypoint);
    }

    return false;
  }

  /// <summary>
  /// For A, B, C: inserting after B gives index 2, between B and C; after C gives index 3,
  /// appended. A waypoint missing from the list gives index 0, the front.
  /// </summary>
  public PatrolWaypoint InsertWaypointAfter(PatrolWaypoint waypoint, Vector3 position, out int index)
  {
    index = waypoints.IndexOf(waypoint) + 1;
    PatrolWaypoint newWaypoint;
    if (index >= waypoints.Count)
    {
      newWaypoint = AddWaypoint(position);
    }
    else
    {
      newWaypoint = CreateWaypoint(position, index);
      waypoints.Insert(index, newWaypoint);
    }

    return newWaypoint;
  }

  /// <summary>
  /// The new waypoint takes the given waypoint's index, moving that waypoint one place later.
  /// </summary>
  public PatrolWaypoint InsertWaypointBefore(PatrolWaypoint waypoint, Vector3 position, out int index)
  {
    index = waypoints.IndexOf(waypoint);
    PatrolWaypoint newWaypoint = CreateWaypoint(position, index);
    waypoints.Insert(index, newWaypoint);

    return newWaypoint;
  }

  /// <summary>
  /// Links to the neighbours at index-1 and index before the list changes, so the element now at
  /// index becomes the new waypoint's successor. The name uses the count before insertion, not the
  /// index, until OnEditorOpen renames it.
  /// </summary>
  private PatrolWaypoint CreateWaypoint(Vector3 position, int index)
  {
    PatrolWaypoint newWaypoint = new PatrolWaypoint
    {
      Position = position
    };

    if (index != 0)
    {
      newWaypoint.PreviousWaypoint = waypoints[index - 1];
      newWaypoint.PreviousWaypoint.NextWaypoint = newWaypoint;
    }

    if (waypoints.Count > 0 && index < waypoints.Count)
    {
      newWaypoint.NextWaypoint = waypoints[index];
      newWaypoint.NextWaypoint.PreviousWaypoint = newWaypoint;
    }

    waypointPositions.Add(TilesDetection.GetTileIndex(position));
    newWaypoint.Patroller = this;
    newWaypoint.MoveSpeed = moveSpeed;
    newWaypoint.Parent = gameObject;
    newWaypoint.Name = Root.name.CapitalizeFirst() + " Waypoint " + waypoints.Count;

    return newWaypoint;
  }

  /// <summary>
  /// Despawning restores the saved base state through ResetPatroller.
  /// </summary>
  private void OnDespawned()
  {
    Reset<ResetPatroller, Patroller>(this);
  }

  public override IResetComponent<BaseComponent> Save()
  {
    ResetPatroller resetPatroller = new ResetPatroller();
    resetPatroller.Save(this);

    return resetPatroller;
  }

  /// <summary>
  /// Save stores only the base component state. Reset restores it, reactivates the behaviour and
  /// animation events, and clears patrol progress, waypoints, loop and the stairs notice, setting
  /// startType back to Automatic.
  /// </summary>
  private class ResetPatroller : ResetBaseComponent, IResetComponent<Patroller>
  {
    public void Save(Patroller component)
    {
      base.Save(component);
    }

    public void Reset(Patroller component)
    {
      base.Reset(component);
      component.Character.Behaviour.SetActive(true);
      component.Animator.EnableAnimationEvents(true);

      component.startType = StartType.Automatic;
      component.state = PatrolState.Disabled;
      component.waypoints.Clear();
      component.interruptedState = (PatrolState)(-1);
      component.started = false;
      component.loop = false;
      component.isBacktracking = false;
      component.currentWaypoint = null;
      component.nextWaypoint = null;
      component.IsTeleporting = false;
      component.informStairs = false;
      component.stairsController = null;
      component.CurrentDialogue = null;
    }
  }
}

/// <summary>
/// Equality comparer for Vector3 values, built on Vector3's == operator and its own GetHashCode.
/// </summary>
public class Vector3Comparer : IEqualityComparer<Vector3>
{
  public bool Equals(Vector3 v1, Vector3 v2)
  {
    return v1 == v2;
  }

  public int GetHashCode(Vector3 v)
  {
    return v.GetHashCode();
  }
}
