/*
 * Decides each frame whether a tile-based character can climb the wall ahead, can step over it, is
 * blocked, or is stuck. Five detector triggers call the On...TileOccupied methods, which OR their
 * bit into a shared state mask and flag one-way colliders. Update takes that mask, clears it for
 * the next round and turns the pattern, together with the mover's state, into one of four events.
 * checkState records that new hits arrived, so Update skips evaluation when nothing was reported,
 * unless a climb is under way. Save and ResetClimber snapshot the climbing switches and restore
 * them for pooled reuse.
 */
using System;
using UnityEngine;

public class Climber : BaseComponent
{
    /// <summary>
    /// Each detector gets one bit, from top to bottom, so one frame's hits combine into a single
    /// mask. For example, Foot plus Bottom gives 8 | 16 = 24.
    /// </summary>
    private const int Top = 1 << 0;
    private const int Head = 1 << 1;
    private const int Hip = 1 << 2;
    private const int Foot = 1 << 3;
    private const int Bottom = 1 << 4;

    public Transform Origin;

    [SerializeField] private Moveable mover;
    [SerializeField] private Trigger topTrigger;
    [SerializeField] private Trigger headTrigger;
    [SerializeField] private Trigger hipTrigger;
    [SerializeField] private Trigger footTrigger;
    [SerializeField] private Trigger bottomTrigger;
    [SerializeField] private LayerMask climbOn;
    [SerializeField] private LayerMask stuckOn;
    [SerializeField] private bool canClimb;
    [SerializeField] private bool canStepOver = true;
    [SerializeField] private Events events;

    #region States

    private Timer stuckTimer;
    /// <summary>
    /// The number of seconds stuckTimer is started for after OnStuck. While the timer runs, the
    /// climbing branch does not send OnStuck again.
    /// </summary>
    private const float StuckTiming = .3f;
    private int state;
    /// <summary>
    /// Set when a hit comes from a passable one-way collider. A climbOn hit clears it, so among
    /// hits in the same frame, the last matching one wins.
    /// </summary>
    private bool oneway = true;
    private bool checkState = true;
    /// <summary>
    /// Computed by Update and read through CanMoveForward. It is reset to true on frames that
    /// Update skips.
    /// </summary>
    private bool canMoveForward = true;

    #endregion

    #region Public Properties

    public bool CanClimb {
        get => canClimb;
        set => canClimb = value;
    }

    public bool CanStepOver {
        get => canStepOver;
        set => canStepOver = value;
    }

    public Trigger TopTrigger => topTrigger;
    public Trigger HeadTrigger => headTrigger;
    public Trigger HipTrigger => hipTrigger;
    public Trigger FootTrigger => footTrigger;
    public Trigger BottomTrigger => bottomTrigger;

    #endregion

    public void OnTopTileOccupied(GameObject go) => UpdateClimbState(go, Top);

    public void OnHeadTileOccupied(GameObject go) => UpdateClimbState(go, Head);

    public void OnHipTileOccupied(GameObject go) => UpdateClimbState(go, Hip);

    public void OnFootTileOccupied(GameObject go) => UpdateClimbState(go, Foot);

    /// <summary>
    /// Bottom hits count only when the mover is not climbing; while climbing they erase the bit
    /// instead. Unlike the other detectors, this does not set checkState, so a Bottom hit alone
    /// does not wake Update.
    /// </summary>
    public void OnBottomTileOccupied(GameObject go) => state = mover.State != MoveableState.Climbing
        ? BitMask.Add(state, Bottom)
        : BitMask.Remove(state, Bottom);

    private void UpdateClimbState(GameObject go, int detector) {
        // Tells Update there are fresh hits to evaluate. The bit is added before the layer checks,
        // so a hit on any layer counts toward the mask.
        checkState = true;
        state = BitMask.Add(state, detector);
        // Climbable ground overrides any one-way flag set earlier in this round and ends the
        // check.
        if (climbOn.ContainsLayer(go.layer)) {
            oneway = false;
            return;
        }

        if (stuckOn.ContainsLayer(go.layer) && IsOnOneWay(go, detector)) {
            oneway = true;
        }
    }

    /// <summary>
    /// A one-way collider counts as passable in three cases: it does not block the mover's body
    /// layer, the mover travels in its direction, or the Top detector meets one that faces down.
    /// </summary>
    private bool IsOnOneWay(GameObject go, int detector) {
        OneWayCollider oneway = go.GetComponentInParent<OneWayCollider>();
        return oneway != null && (!oneway.BlockLayer(mover.Body.gameObject.layer)
                                  || (mover.Direction == oneway.Direction ||
                                      (detector == Top && oneway.Direction == Vector2.down)));
    }

    void Update() {
        // With no fresh hits, evaluation continues only while climbing is allowed and in progress,
        // so an empty mask can still end or keep a climb. Otherwise forward movement is freed.
        if (!checkState) {
            if (canClimb && mover.State == MoveableState.Climbing) {
                checkState = true;
            } else {
                canMoveForward = true;
                return;
            }
        }

        stuckTimer.Update();

        // The mask and the one-way flag are copied and cleared, so each evaluation uses only the
        // hits gathered since the previous one.
        int currentState = state;
        bool isOneWay = oneway;

        checkState = false;
        oneway = false;
        state = 0;

        // Moving forward needs stepping over to be enabled and one of these Bottom-based patterns,
        // such as Foot | Bottom (24).
        canMoveForward = CanStepOver &&
                         (BitMask.Is(currentState, Bottom) || BitMask.Is(currentState, Foot | Bottom) ||
                          BitMask.Is(currentState, Head | Bottom) || BitMask.Is(currentState, Top | Head | Bottom));

        if (isOneWay) {
            // On a one-way surface, only a Top hit while airborne matters, and it reports the wall
            // as unclimbable.
            bool hasInterrupt = BitMask.HasAny(currentState, Top);
            if (!mover.IsGrounded && hasInterrupt) {
                events.OnCannotClimbWall.Invoke();
                return;
            }
        } else if (canClimb) {
            // These are the step-over patterns: Foot with Bottom while walking, or Foot while
            // climbing.
            bool leftTop = BitMask.Is(currentState, Foot | Bottom);
            bool leftBottom = BitMask.Is(currentState, Foot);
            if ((leftTop && mover.State == MoveableState.Moving) ||
                (mover.State == MoveableState.Climbing && leftBottom)) {
                // Check if there are objects on the top, if so, do not start the climbing animation and can only step over
                if (Physics2D.RaycastNonAlloc(topTrigger.Detection.Origin.position + Vector3.up * .5f,
                        transform.TransformDirection(Vector2.right),
                        DetectionHelper.CastCheck, 0.75f, mover.GroundLayers) > 0) {
                    events.OnCannotClimbWall.Invoke();
                    return;
                }

                events.OnCanStepOverWall.Invoke();
                return;
            }

            bool hasInterrupt = BitMask.HasAny(currentState, Top);
            bool hasClimbAllUp = BitMask.HasAll(currentState, Hip | Foot);
            bool hasClimbAll = BitMask.HasAll(currentState, Hip | Foot | Bottom);
            bool hasHipBottom = BitMask.Is(currentState, Top | Hip);
            bool hasNone = currentState == 0;

            // In the air, a Top hit, the Top | Hip pattern or no hits at all mean there is nothing
            // to grab.
            if (!mover.IsGrounded && (hasHipBottom || hasNone || hasInterrupt)) {
                events.OnCannotClimbWall.Invoke();
                return;
            }

            // Climbing is reported in three cases: Hip, Foot and Bottom are all hit with no Top
            // hit while not falling; Hip and Foot are hit with no Top hit during a jump; or a
            // climb is under way without both Hip and Foot being hit.
            if ((!hasInterrupt && ((hasClimbAll && mover.State != MoveableState.Falling) ||
                                   (hasClimbAllUp &&
                                    (mover.State == MoveableState.Jumping ||
                                     mover.State == MoveableState.JumpFalling))) ||
                 (mover.State == MoveableState.Climbing && !hasClimbAllUp))) {
                events.OnCanClimbWall.Invoke();
                return;
            }


            // When grounded and walking into a step-over pattern, or into a full Hip-Foot-Bottom
            // wall that also has a Top hit, OnStuck is sent. Only one OnStuck goes out while
            // stuckTimer is started.
            if (mover.IsGrounded && mover.State == MoveableState.Moving &&
                (leftTop || (hasInterrupt && hasClimbAll)) && !stuckTimer.Started) {
                // Stuck on wall when leaf on the same level or lower level position that has enough space to climb, if it's falling, cannot have good judgement for sure on when will the ground be last
                SendOnStuck();
            }
        } else if (canStepOver && mover.State == MoveableState.Moving && mover.IsGrounded) {
            // Not allowed to climb, but will still check for a chance to surpass an 1 tile high obstacle
            bool leftTop = BitMask.Is(currentState, Foot | Bottom);

            if (leftTop) {
                events.OnCanStepOverWall.Invoke();
                return;
            }

            // Hip with Foot, any Hip hit, or Foot with Bottom raises OnStuck. Unlike the climbing
            // branch, this path does not wait for stuckTimer.
            bool onlyTargetingHip = BitMask.HasAll(currentState, Hip | Foot);
            bool hasFoot = BitMask.HasAny(currentState, Hip);

            leftTop = BitMask.HasAll(currentState, Foot | Bottom);
            if (onlyTargetingHip || hasFoot || leftTop) {
                SendOnStuck();
            }
        }
    }

    private void SendOnStuck() {
        // Starts the window that the climbing branch checks before it sends OnStuck again.
        stuckTimer.Start(StuckTiming);
        events.OnStuck.Invoke();
    }

    public bool CanMoveForward() => canMoveForward;

    public void ResetState() {
        // Clears the gathered hits and the one-way flag, and resets the effects on the head, hip
        // and foot triggers. checkState and canMoveForward keep their values.
        stuckTimer.Stop();
        state = 0;
        oneway = false;
        HeadTrigger.ResetEffects();
        HipTrigger.ResetEffects();
        FootTrigger.ResetEffects();
    }

    public void Enable(bool enable) {
        // Repeated calls with the same value do nothing, so ResetState runs only on a real change.
        if (this.enabled == enable) {
            return;
        }

        this.enabled = enable;
        ResetState();
        // Only triggers that report IsActivated follow this component's enabled flag.
        if (HeadTrigger.IsActivated) {
            HeadTrigger.enabled = enable;
        }

        if (HipTrigger.IsActivated) {
            HipTrigger.enabled = enable;
        }

        if (FootTrigger.IsActivated) {
            FootTrigger.enabled = enable;
        }
    }

    #region IPooledComponent

    private void OnDespawned() {
        // Passes this component to the generic Reset helper, with ResetClimber as the snapshot
        // type.
        this.Reset<ResetClimber, Climber>(this);
    }

    public override BaseComponent.IResetComponent<BaseComponent> Save() {
        ResetClimber reset = new ResetClimber();
        reset.Save(this);
        return reset;
    }

    protected class ResetClimber : BaseComponent.ResetBaseComponent, BaseComponent.IResetComponent<Climber> {
        bool canClimb;
        bool canStepOver;

        public void Save(Climber component) {
            base.Save(component);
            canClimb = component.canClimb;
            canStepOver = component.canStepOver;
        }

        public void Reset(Climber component) {
            base.Reset(component);
            component.canClimb = canClimb;
            component.canStepOver = canStepOver;
            // Besides restoring the saved switches, this clears the hit mask and frees forward
            // movement. oneway, checkState and the timer are left as they are.
            component.state = 0;
            component.canMoveForward = true;
        }
    }

    #endregion

    /// <summary>
    /// Serialized so that the four outcomes Update can report can be wired up in the Inspector.
    /// </summary>
    [Serializable]
    class Events {
        public UnityEngine.Events.UnityEvent
            OnCanClimbWall, OnCannotClimbWall, OnCanStepOverWall, OnStuck;
    }
}
