/*
 * Moves a kinematic Rigidbody2D at constant speed along a local direction, started and stopped by
 * calls or signals. Move and MoveOpposite record the start position and direction and set
 * currentSpeed, and FixedUpdate steps the body by MovePosition while it is positive. With
 * StopAtNextStep, Stop only sets shouldStop; StopNext then watches the distance from the start
 * modulo StepSize and, when it wraps past a multiple, snaps onto it and stops.
 */
using System;
using System.Collections;
using Framework.Events;
using UnityEngine;
using UnityEngine.Events;

[SerializeInEditor("Movements", true, true)]
public class PropMoveable : BaseComponent
{
  [SerializeInEditor]
  public Vector2 Direction = Vector2.right;

  [SerializeField]
  private Rigidbody2D body;

  [SerializeInEditor]
  public bool MoveOnStart;

  [SerializeInEditor]
  [ReadOnly(true)]
  public float Speed;

  [SerializeInEditor]
  public float StepSize = 1f;

  [SerializeField]
  private Events events;

  [SerializeInEditor]
  public bool StopAtNextStep;

  [SerializeInEditor]
  [HideInInspector]
  public SignalSender OnMove;

  [SerializeInEditor]
  [HideInInspector]
  public SignalSender OnStop;

  private float currentSpeed;

  private Vector2 currentDirection;

  private Vector2 startPosition;

  private bool shouldStop;

  /// <summary>
  /// NegativeInfinity makes the first comparison in StopNext never trigger.
  /// </summary>
  private float lastDist = float.NegativeInfinity;

  public float CurrentSpeed
  {
    get
    {
      return this.currentSpeed;
    }
  }

  protected override void OnAwake()
  {
    base.OnAwake();
    if (this.body == null)
      this.body = this.GetComponent<Rigidbody2D>();
    this.body.isKinematic = true;
  }

  public void Move(Vector3 orientation)
  {
    this.transform.forward = orientation;
    this.Move();
  }

  [SignalReceiver((UtilityAttribute[]) null)]
  public void Move()
  {
    this.Stop();
    this.startPosition = this.transform.position;
    this.currentDirection = this.Direction;
    this.currentSpeed = this.Speed;
    this.lastDist = float.NegativeInfinity;
    this.events.OnMove.Invoke();
    this.OnMove.Send(null);
  }

  [SignalReceiver((UtilityAttribute[]) null)]
  public void MoveOpposite()
  {
    this.Stop();
    this.startPosition = this.transform.position;
    this.currentDirection = -this.Direction;
    this.currentSpeed = this.Speed;
    this.lastDist = float.NegativeInfinity;
    this.events.OnMove.Invoke();
    this.OnMove.Send(null);
  }

  [SignalReceiver((UtilityAttribute[]) null)]
  public void Stop()
  {
    // Already stopped: nothing to do.
    if (MathHelper.AlmostEquals(this.currentSpeed, 0.0f))
      return;
    if (this.StopAtNextStep)
    {
      this.shouldStop = true;
    }
    else
    {
      this.currentSpeed = 0.0f;
      this.events.OnStop.Invoke();
      this.OnStop.Send(null);
    }
  }

  private void FixedUpdate()
  {
    // A zero speed or a triggered step stop skips the move.
    if (this.currentSpeed <= 0.0 || this.StopNext())
      return;
    Vector2 worldDirection = this.transform.TransformDirection(this.currentDirection);
    this.body.MovePosition(this.body.position + worldDirection * this.currentSpeed * Time.fixedDeltaTime);
  }

  public bool StopNext()
  {
    if (this.shouldStop)
    {
      // C# % keeps the sign of the left operand: StepSize 1, moved 2.03 right gives offset -0.03
      // after 0.98 last step, so the drop triggers the stop.
      float stepOffset = MathHelper.AlmostEquals(this.currentDirection.x, 0.0f) ? (this.startPosition.y - this.body.position.y) % this.StepSize : (this.startPosition.x - this.body.position.x) % this.StepSize;
      float dist = Mathf.Abs(stepOffset);
      if (this.lastDist > dist)
      {
        this.shouldStop = false;
        this.StartCoroutine(this.StopAfterFrame(stepOffset));
        return true;
      }
      this.lastDist = dist;
    }
    return false;
  }

  private IEnumerator StopAfterFrame(float dist)
  {
    this.lastDist = float.NegativeInfinity;
    // Adding the offset snaps back onto the multiple, e.g. -0.03 leaves exactly 2.0 traveled.
    this.body.position = MathHelper.AlmostEquals(this.currentDirection.x, 0.0f) ? new Vector2(this.body.position.x, this.body.position.y + dist) : new Vector2(this.body.position.x + dist, this.body.position.y);
    this.currentSpeed = 0.0f;
    // Stop events are delayed to the end of the frame.
    yield return Wait.ForEndOfFrame;
    this.events.OnStop.Invoke();
    this.OnStop.Send(null);
  }

  private void OnDespawned()
  {
    this.shouldStop = false;
    this.currentSpeed = 0.0f;
    this.body.isKinematic = true;
    this.lastDist = float.NegativeInfinity;
  }

  [Serializable]
  private class Events
  {
    public UnityEvent OnMove;
    public UnityEvent OnStop;
  }
}
