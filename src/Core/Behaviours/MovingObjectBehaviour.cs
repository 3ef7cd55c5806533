using C5;
using UnityEngine;

/// <summary>
/// Moving object behaviour.
/// </summary>
[SerializeInEditor("Moving Object")]
public class MovingObjectBehaviour : PropBehaviour, ISpawnable, IActivable
{
    /// <summary>
    /// Orientation vector.
    /// </summary>
    [SerializeField]
    private Vector3 orientation = Vector3.forward;

    /// <summary>
    /// The body.
    /// </summary>
    [SerializeField]
    private Rigidbody2D body;

    /// <summary>
    /// THe mover.
    /// </summary>
    [SerializeField]
    private PropMoveable mover;

    /// <summary>
    /// The damage trigger.
    /// </summary>
    [SerializeField]
    private Trigger damageTrigger;

    /// <summary>
    /// Indicates if the behaviour should attach the overstanding character.
    /// </summary>
    [SerializeField]
    private bool attachOnCollide = true;

    /// <summary>
    /// Indicates if this moving object should apply damages.
    /// </summary>
    [SerializeField]
    [SerializeInEditor("Do Damages")]
    private bool applyDamage = true;

    /// <summary>
    /// Indicates if the behaviour should use colliders.
    /// </summary>
    [SerializeField]
    private bool useCollider;

    /// <summary>
    /// Object colliders.
    /// </summary>
    [SerializeField]
    private Collider2D[] colliders;

    /// <summary>
    /// The despawner.
    /// </summary>
    [SerializeField]
    private TimeDespawner despawner;

    /// <summary>
    /// Hide the behaviour when is not active.
    /// </summary>
    [SerializeField]
    private bool hideOnDisable;

    /// <summary>
    /// Indicates if the behaviour is active.
    /// </summary>
    [SerializeInEditor("Start Active")]
    private bool isActive = true;

    /// <summary>
    /// The type of damage when killing.
    /// </summary>
    [SerializeField]
    private DamageType damageType;

    /// <summary>
    /// The passengers.
    /// </summary>
    private readonly HashedArrayList<Rigidbody2D> passengers = new HashedArrayList<Rigidbody2D>();

    /// <summary>
    /// The passengers.
    /// </summary>
    private readonly HashedArrayList<Moveable> movingPassengers = new HashedArrayList<Moveable>();

    /// <summary>
    /// The animation controller.
    /// </summary>
    private MovingObjectAnimationController animation;

    /// <summary>
    /// Orientation.
    /// </summary>
    [SerializeInEditor]
    public Vector3 Orientation
    {
        get
        {
            return orientation;
        }

        set
        {
            if (value != Vector3.zero)
            {
                // A zero vector has no direction, so it is ignored and both the field and
                // transform.forward keep their previous value. Otherwise the two are set together
                // so they stay in step.
                transform.forward = orientation = value;
            }
        }
    }

    /// <summary>
    /// Mover.
    /// </summary>
    public PropMoveable Mover
    {
        get
        {
            return mover;
        }
    }

    /// <summary>
    /// Damage type
    /// </summary>
    public DamageType DamageType
    {
        get
        {
            return damageType;
        }

        set
        {
            damageType = value;
        }
    }

    /// <summary>
    /// Indicates if this moving object should apply damages.
    /// </summary>
    public bool ApplyDamage
    {
        get
        {
            return applyDamage;
        }

        set
        {
            applyDamage = value;
        }
    }

    /// <summary>
    /// Indicates if the behaviour should attach the overstanding character.
    /// </summary>
    public bool AttachOnCollide
    {
        get
        {
            return attachOnCollide;
        }

        set
        {
            attachOnCollide = value;
        }
    }

    /// <summary>
    /// Indicates if the object is active.
    /// </summary>
    public bool IsActive
    {
        get
        {
            return isActive;
        }
    }

    /// <summary>
    /// Hide on disable.
    /// </summary>
    public bool HideOnDisable
    {
        get
        {
            return hideOnDisable;
        }

        set
        {
            hideOnDisable = value;
        }
    }

    /// <summary>
    /// Indicates if uses the collider.
    /// </summary>
    public bool UseCollider
    {
        get
        {
            return useCollider;
        }

        set
        {
            useCollider = value;
        }
    }

    /// <summary>
    /// Raises the create event.
    /// </summary>
    protected override void OnCreate()
    {
        base.OnCreate();
        // This is null when the controller is not a MovingObjectAnimationController, so every
        // later use checks for null first.
        animation = AnimationController as MovingObjectAnimationController;
    }

    /// <summary>
    /// Awake.
    /// </summary>
    protected override void OnAwake()
    {
        // The damage trigger starts switched off. Only Move or SetActive(true) switches it back
        // on.
        OnSpawned();
    }

    /// <summary>
    /// Checks if the behaviour should initialize when spawned.
    /// </summary>
    protected void OnSpawned()
    {
        if (damageTrigger != null)
        {
            damageTrigger.SetActive(false);
        }
    }

    /// <summary>
    /// Initialize.
    /// </summary>
    public void Initialize()
    {
        // When CanExecute is false, isActive is never applied and the object never starts moving
        // by itself.
        if (!CanExecute) return;
        StartCoroutine(InitializeAsync());
    }

    /// <summary>
    /// Initialization.
    /// </summary>
    /// <returns>The initialization.</returns>
    private System.Collections.IEnumerator InitializeAsync()
    {
        // Applying the start state waits until the end of the current frame, after this frame's
        // updates on other components.
        yield return Wait.ForEndOfFrame;
        SetActive(isActive);
        // The object starts by itself only if the mover is effectively still (|speed| under
        // 0.0001) and is set to move on start. This keeps an already moving object from being
        // restarted.
        if (MathHelper.AlmostEquals(Mover.CurrentSpeed, 0f, 0.0001f) && mover.MoveOnStart)
        {
            Move();
        }
    }

    /// <summary>
    /// Set the activation.
    /// </summary>
    /// <param name="state">State.</param>
    public void SetActive(bool state)
    {
        isActive = state;
        // With hideOnDisable the whole GameObject is toggled, and colliders, damage trigger and
        // animation are left untouched.
        if (hideOnDisable)
        {
            gameObject.SetActive(isActive);
        }
        else
        {
            // Colliders turn on only when both the state and useCollider are true.
            ActivateColliders(isActive);

            if (damageTrigger != null)
            {
                damageTrigger.SetActive(isActive);
            }

            if (animation != null)
            {
                if (isActive)
                {
                    animation.OnStart();
                }
                else
                {
                    animation.OnDeactivate();
                }
            }
        }
    }

    /// <summary>
    /// Activates the behaviour.
    /// </summary>
    [SignalReceiver]
    public void SetActive()
    {
        SetActive(true);
    }

    /// <summary>
    /// Desactivates the behaviour.
    /// </summary>
    [SignalReceiver]
    public void SetInactive()
    {
        // The mover is stopped only on an active-to-inactive change. SetActive(false) itself never
        // stops the mover, so ToggleActivation leaves a moving object moving.
        if (isActive)
        {
            mover.Stop();
        }

        SetActive(false);
    }

    /// <summary>
    /// Toogles the activation.
    /// </summary>
    [SignalReceiver]
    public void ToggleActivation()
    {
        SetActive(!isActive);
    }

    /// <summary>
    /// Called when the object hits something.
    /// </summary>
    /// <param name="hitObject">Hit object.</param>
    public void OnHit(GameObject hitObject)
    {
        // Inactive objects, and those with applyDamage off, neither kill nor play the hit
        // animation. When active, the hit animation plays even if no Health is found.
        if (!IsActive || !applyDamage) return;

        Health health;
        if (hitObject.GetComponentInChildren(out health))
        {
            health.Kill(transform, this.damageType);
        }

        OnHitCharacter();
    }

    /// <summary>
    /// Raises the collision enter2 d event.
    /// </summary>
    /// <param name="collision">Collision.</param>
    public void OnCollisionEnter2D(Collision2D collision)
    {
        if (attachOnCollide)
        {
            // Only a positive CurrentSpeed counts as moving. The impact velocity is the vertical
            // speed magnitude only, e.g. a relativeVelocity.y of -3.2 gives 3.2.
            AddPassenger(collision.gameObject, mover.CurrentSpeed > 0f, Mathf.Abs(collision.relativeVelocity.y));
        }
    }

    /// <summary>
    /// Exit a moving object.
    /// </summary>
    /// <param name="go">GameObject.</param>
    public void ExitMovingObject(GameObject go)
    {
        if (attachOnCollide)
        {
            RemovePassenger(go);
        }
    }

    /// <summary>
    /// Adds the passenger.
    /// </summary>
    /// <param name="go">Current game object.</param>
    /// <param name="moving">If set to <c>true</c> moving.</param>
    private void AddPassenger(GameObject go, bool moving, float impactVelocity)
    {
        Rigidbody2D passenger;
        if (go.GetComponent(out passenger))
        {
            // This guard keeps each body in the list once. It also stops its Moveable being added
            // to movingPassengers a second time.
            if (passengers.Contains(passenger))
            {
                return;
            }

            passengers.Add(passenger);
            Moveable movingPassenger;
            if (go.GetComponentInChildren(out movingPassenger))
            {
                movingPassengers.Add(movingPassenger);
            }

            // On a still object the passenger is only recorded. OnMove attaches every recorded
            // passenger once movement begins.
            if (moving)
            {
                AttachPassenger(passenger);
                // movingPassenger can be null when the body has no Moveable; StopPassenger skips
                // null.
                StopPassenger(movingPassenger, true, impactVelocity);
            }
        }
    }

    /// <summary>
    /// Removes the passenger.
    /// </summary>
    /// <param name="go">Passenger game object.</param>
    private void RemovePassenger(GameObject go)
    {
        Rigidbody2D passenger;
        if (go.GetComponent(out passenger))
        {
            // The body is dropped from the list but not unparented here.
            passengers.Remove(passenger);
            Moveable movingPassenger;
            if (go.GetComponentInChildren(out movingPassenger))
            {
                // The passenger resumes its own movement before it stops being tracked.
                MovePassenger(movingPassenger);
                movingPassengers.Remove(movingPassenger);
            }
        }
    }

    /// <summary>
    /// Attachs the passenger.
    /// </summary>
    private void AttachPassengers()
    {
        for (int i = 0; i < passengers.Count; i++)
        {
            AttachPassenger(passengers[i]);
        }
    }

    /// <summary>
    /// Attaches the passenger.
    /// </summary>
    private void AttachPassenger(Rigidbody2D passenger)
    {
        // The parent check makes attaching repeatable. Velocity reset and the switch to kinematic
        // happen once, and the body then follows this transform instead of its own physics.
        if (passenger.transform.parent != transform)
        {
            passenger.ResetVelocity();
            passenger.transform.parent = transform;
            passenger.isKinematic = true;
        }
    }

    /// <summary>
    /// Dettachs the passengers.
    /// </summary>
    /// <param name="despawn">If set to <c>true</c> despawn.</param>
    private void DettachPassengers(bool despawn)
    {
        for (int i = 0; i < passengers.Count; i++)
        {
            DettachPassenger(passengers[i], despawn);
        }
    }

    /// <summary>
    /// Dettachs the passenger.
    /// </summary>
    /// <param name="passenger">Passenger.</param>
    /// <param name="despawn">If set to <c>true</c> despawn.</param>
    private void DettachPassenger(Rigidbody2D passenger, bool despawn)
    {
        // Only bodies currently parented here are detached or despawned; recorded but unattached
        // passengers are left alone.
        if (passenger.transform.parent == transform)
        {
            passenger.ResetVelocity();
            passenger.transform.parent = null;
            passenger.isKinematic = false;

            if (despawn)
            {
                ComponentSingleton<GamePoolManager>.Instance.Despawn(passenger.transform);
            }
        }
    }

    /// <summary>
    /// Stops the passengers.
    /// </summary>
    /// <param name="moving">If set to <c>true</c> moving.</param>
    /// <param name="impactVelocity">Impact velocity.</param>
    private void StopPassengers(bool moving, float impactVelocity)
    {
        for (int i = 0; i < movingPassengers.Count; i++)
        {
            StopPassenger(movingPassengers[i], moving, impactVelocity);
        }
    }

    /// <summary>
    /// Stops the passenger.
    /// </summary>
    /// <param name="movingPassenger">Moving passenger.</param>
    /// <param name="impactVelocity">Impact velocity.</param>
    private void StopPassenger(Moveable movingPassenger, bool moving, float impactVelocity)
    {
        if (movingPassenger != null)
        {
            movingPassenger.StopOnMovingObject(moving, impactVelocity);
        }
    }

    /// <summary>
    /// Moves the passengers.
    /// </summary>
    private void MovePassengers()
    {
        for (int i = 0; i < movingPassengers.Count; i++)
        {
            MovePassenger(movingPassengers[i]);
        }
    }

    /// <summary>
    /// Moves the passengers.
    /// </summary>
    /// <param name="movingPassenger">Moving passenger.</param>
    private void MovePassenger(Moveable movingPassenger)
    {
        // No null check: movingPassengers only ever receives results of a successful
        // GetComponentInChildren.
        movingPassenger.ResumeFromMovingObject();
    }

    /// <summary>
    /// Stop this moving object.
    /// </summary>
    [SignalReceiver]
    public void Stop()
    {
        mover.Stop();
    }

    /// <summary>
    /// Move this moving object using the mover default orientation.
    /// </summary>
    [SignalReceiver]
    public void Move()
    {
        // Move enables the damage trigger and colliders whatever isActive is, though colliders
        // still need useCollider.
        mover.Move();
        if (damageTrigger != null)
        {
            damageTrigger.SetActive(true);
        }
        ActivateColliders(true);
    }

    /// <summary>
    /// Activates the Collider2D's
    /// </summary>
    /// <param name="active">Active.</param>
    private void ActivateColliders(bool active)
    {
        // colliders must be assigned; an empty array simply does nothing.
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = active && useCollider;
        }
    }

    /// <summary>
    /// Move this moving object ignoring the mover default orientation.
    /// </summary>
    [SignalReceiver]
    public void MoveOpposite()
    {
        mover.MoveOpposite();
    }

    /// <summary>
    /// Called when [hit character].
    /// </summary>
    public void OnHitCharacter()
    {
        if (animation != null)
        {
            animation.HitCharacter();
        }
    }

    /// <summary>
    /// Destroy this instance.
    /// </summary>
    [SignalReceiver]
    public void Destroy()
    {
        Stop();

        if (animation != null)
        {
            animation.OnDestroyed();
        }
    }

    /// <summary>
    /// Raises the spawn event.
    /// </summary>
    public void OnSpawn(Parameters param = null)
    {
        if (param != null)
        {
            // All five keys are read when parameters are given. The orientation field is written
            // directly, so unlike the Orientation setter, transform.forward is not changed.
            orientation = param.GetValue<Vector3>("orientation");
            mover.Direction = param.GetValue<Vector2>("direction");
            mover.Speed = param.GetValue<float>("speed");
            despawner.DespawnAfter(param.GetValue<float>("duration"));
            applyDamage = param.GetValue<bool>("apply_damages");
        }
        // This runs with or without parameters, using the stored orientation.
        mover.Move(orientation);
    }

    /// <summary>
    /// Raises the de spawned event.
    /// </summary>
    private void OnDespawned()
    {
        // Attached passengers are despawned with the object. Both lists are then cleared so a
        // reused instance starts with no passengers.
        DettachPassengers(true);
        this.passengers.Clear();
        this.movingPassengers.Clear();
    }

    /// <summary>
    /// Called when the mover moves.
    /// </summary>
    public void OnMove()
    {
        if (animation != null)
        {
            animation.OnMove();
        }

        // Every passenger recorded while still is attached now. Moving passengers are then told
        // the object moves, with zero impact velocity.
        AttachPassengers();
        StopPassengers(false, 0f);
    }

    /// <summary>
    /// Called when the mover stops.
    /// </summary>
    public void OnStop()
    {
        if (animation != null)
        {
            animation.OnStop();
        }

        // Passengers resume moving before being unparented. The lists are kept, so the next OnMove
        // reattaches them.
        MovePassengers();
        DettachPassengers(false);
    }
}
