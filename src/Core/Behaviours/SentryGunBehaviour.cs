using UnityEngine;

/// <summary>
/// Sentry gun behaviour.
/// </summary>
[SerializeInEditor("Sentry Gun")]
public class SentryGunBehaviour : PropBehaviour, IActivable, IDeserializable
{
    /// <summary>
    /// Available states.
    /// </summary>
    private enum State
    {
        /// <summary>
        /// Activating and Deactivating last while the transition animation plays. Only Active
        /// reacts to vision, targets, damage and turning.
        /// </summary>
        Active,
        Inactive,
        Activating,
        Deactivating,
        Broken
    }

    /// <summary>
    /// Detection types.
    /// </summary>
    private enum TargetType
    {
        Zombies,
        Humans,
        All
    }

    /// <summary>
    /// The targets.
    /// </summary>
    [SerializeInEditor("Targets")]
    [SerializeField, ReadOnly]
    private TargetType targets = TargetType.Zombies;

    /// <summary>
    /// The state.
    /// </summary>
    [SerializeField, ReadOnly]
    private State state = State.Active;

    /// <summary>
    /// Enables the vision.
    /// </summary>
    [SerializeInEditor("Enable Vision")]
    [SerializeField]
    private bool enableVision = true;
    /// <summary>
    /// Auto firing behaviour
    /// </summary>
    [SerializeInEditor("Auto Firing")]
    [SerializeField]
    private bool autoFiring;

    /// <summary>
    /// Indicates if collider is activated when sentry is Inactive
    /// </summary>
    [SerializeInEditor("Keep Collider Active")]
    [SerializeField]
    private bool keepCollider;

    /// <summary>
    /// The components.
    /// </summary>
    [SerializeField]
    private SentryGunComponents components;

    /// <summary>
    /// The sentry animation controller.
    /// </summary>
    private SentryGunAnimationController sentryAnimation;

    /// <summary>
    /// Indicates if the sentry is firing.
    /// </summary>
    private bool firing;

    /// <summary>
    /// The components.
    /// </summary>
    public SentryGunComponents Components
    {
        get
        {
            return components;
        }
    }

    /// <summary>
    /// Get the Asset.
    /// </summary>
    /// <value>The Asset.</value>
    public AssetComponent Asset
    {
        get
        {
            return components.Asset;
        }
    }

    /// <summary>
    /// Health component.
    /// </summary>
    /// <value>The health.</value>
    public Health Health
    {
        get
        {
            return components.Health;
        }
    }

    /// <summary>
    /// Trigger vision.
    /// </summary>
    /// <value>The vision.</value>
    public Trigger Vision
    {
        get
        {
            return components.Vision;
        }
    }

    /// <summary>
    /// Attacker component.
    /// </summary>
    /// <value>The attacker.</value>
    public Attacker Attacker
    {
        get
        {
            return components.Attacker;
        }
    }

    /// <summary>
    /// Collider 2D.
    /// </summary>
    /// <value>The collider.</value>
    public BoxCollider2D Collider
    {
        get
        {
            return components.Collider;
        }
    }

    /// <summary>
    /// EndGameTarget component.
    /// </summary>
    /// <value>The end game target.</value>
    public EndGameTarget EndGameTarget
    {
        get
        {
            return components.EndGameTarget;
        }
    }

    /// <summary>
    /// PhysicObjectThrower component.
    /// </summary>
    /// <value>The physic object thrower.</value>
    public PhysicObjectThrower PhysicObjectThrower
    {
        get
        {
            return components.PhysicObjectThrower;
        }
    }

    /// <summary>
    /// Orientation component.
    /// </summary>
    /// <value>The orientation.</value>
    public ObjectOrientation Orientation
    {
        get
        {
            return components.Orientation;
        }
    }

    /// <summary>
    /// Indicates if the object is active or not.
    /// </summary>
    [SerializeInEditor("Is Active")]
    public bool IsActive
    {
        get
        {
            // Transitional states and Broken all read as inactive.
            return state == State.Active;
        }

        private set
        {
            // The setter can only produce Active or Inactive, never a transitional state.
            state = value ? State.Active : State.Inactive;
        }
    }

    /// <summary>
    /// Gets the sentry gun asset.
    /// </summary>
    public SentryGunAsset SentryGunAsset { get; set; }

    /// <summary>
    /// Raises the create event.
    /// </summary>
    protected override void OnCreate()
    {
        base.OnCreate();
        sentryAnimation = AnimationController as SentryGunAnimationController;
    }

    /// <summary>
    /// Initialize this component.
    /// </summary>
    public void Initialize()
    {
        sentryAnimation.Initialize();
    }

    /// <summary>
    /// Raises the deserialized event.
    /// </summary>
    public void OnDeserialized()
    {
    }

    /// <summary>
    /// Raises the game object deserialized event.
    /// </summary>
    public void OnGameObjectDeserialized()
    {
        if (enableVision)
        {
            DetectionAsset detection;
            switch (targets)
            {
                // Zombies, and any unlisted value, use zombie detection.
                default:
                    detection = SentryGunAsset.ZombieDetection;
                    break;
                case TargetType.Humans:
                    detection = SentryGunAsset.HumanDetection;
                    break;
                case TargetType.All:
                    detection = SentryGunAsset.AllDetection;
                    break;
            }

            SetVision(true);
            Vision.Layers = detection.VisionLayers;
            Vision.WithTags = detection.VisionTags;
        }
        else
        {
            SetVision(false);
        }
    }

    /// <summary>
    /// Raises the start event.
    /// </summary>
    private void Start()
    {
        // The serialized state is applied directly, without a transition animation.
        SetActiveState(IsActive);
    }

    /// <summary>
    /// Called when something is on vision.
    /// </summary>
    /// <param name="target">Target.</param>
    public void OnVision(GameObject target)
    {
        if (!CanReact()) return;
        SetTarget(target.transform);
    }

    /// <summary>
    /// Called when something leaves the vision.
    /// </summary>
    /// <param name="target">Target.</param>
    public void OnVisionLost(GameObject target)
    {
        if (!CanReact()) return;
        // Losing sight of anything other than the current target is ignored.
        if (target.transform == Attacker.Target)
        {
            RemoveTarget(target.transform);
        }
    }

    /// <summary>
    /// Sets the target.
    /// </summary>
    /// <param name="target">Target.</param>
    private void SetTarget(Transform target)
    {
        // Seeing the current target again re-enables targeting. A new target replaces the current
        // one only if there is none or the new one is closer.
        if (Attacker.IsTarget(target))
        {
            Attacker.Targeting = true;
            return;
        }

        if (!Attacker.HasTarget() || Attacker.CloserThanCurrentTarget(target))
        {
            Attacker.SetTarget(target);
        }
    }

    /// <summary>
    /// Removes the target.
    /// </summary>
    /// <param name="target">Target.</param>
    private void RemoveTarget(Transform target)
    {
        if (Attacker.IsTarget(target))
        {
            Attacker.RemoveTarget();
        }
    }

    /// <summary>
    /// Called when target is acquired.
    /// </summary>
    public void OnTargetAcquired()
    {
        if (!CanReact()) return;
        firing = true;
        sentryAnimation.PlayFire();
    }

    /// <summary>
    /// Called when lost the target.
    /// </summary>
    public void OnTargetLost()
    {
        // With autoFiring the gun keeps firing after losing a target.
        if (!CanReact() || autoFiring) return;
        firing = false;
        state = State.Active;
        Attacker.Aim();
        sentryAnimation.PlayActiveIdle();
    }

    /// <summary>
    /// Called when targeted has been missed.
    /// </summary>
    public void OnTargetMissed()
    {
    }

    /// <summary>
    /// Called when the attack hits the target.
    /// </summary>
    public void OnAttackHit()
    {
        Attacker.AttackHit();
    }

    /// <summary>
    /// Called when the attack stops.
    /// </summary>
    public void OnAttackStop()
    {
        // This runs even outside Active, since the animation event can fire in any state.
        if (!Attacker.HasTarget())
        {
            Attacker.RemoveTarget();
        }

        if (!firing && !autoFiring)
        {
            sentryAnimation.PlayActiveIdle();
        }

        Attacker.Aim();
    }

    /// <summary>
    /// Called when the sentry gun receives damage.
    /// </summary>
    /// <param name="parameters">Parameters.</param>
    public void OnDamage(Parameters parameters)
    {
        // The hit animation is skipped while firing so it does not cut the fire animation.
        if (!CanReact() || firing) return;
        sentryAnimation.PlayHit();
    }

    /// <summary>
    /// Called when damaging ends.
    /// </summary>
    public void OnDamageEnds()
    {
        if (autoFiring)
        {
            sentryAnimation.PlayFire();
        }
    }

    /// <summary>
    /// Called when the sentry gun dies.
    /// </summary>
    public void OnDie(Parameters parameters)
    {
        // SetActive ignores a Broken gun, so signals cannot reactivate it.
        state = State.Broken;
        sentryAnimation.PlayBreak();
        SetCollider(false);
        SetVision(false);
    }

    /// <summary>
    /// Called when an attack is performed.
    /// </summary>
    public void OnAttack()
    {
    }

    /// <summary>
    /// Fires the sentry gun.
    /// </summary>
    [SignalReceiver]
    public void Fire()
    {
        // Nothing happens unless Active. Clearing firing afterwards lets the attack-stop event
        // return to idle and lets damage play the hit animation.
        OnTargetAcquired();
        firing = false;
    }

    /// <summary>
    /// Activates the object.
    /// </summary>
    [SignalReceiver]
    public void SetActive()
    {
        SetActive(true);
    }

    /// <summary>
    /// Desactivates the object.
    /// </summary>
    [SignalReceiver]
    public void SetInactive()
    {
        SetActive(false);
    }

    /// <summary>
    /// Toogles the activation.
    /// </summary>
    [SignalReceiver]
    public void ToggleActivation()
    {
        // Toggling is ignored during a transition and when broken.
        switch (state)
        {
            case State.Active:
                SetActive(false);
                break;

            case State.Inactive:
                SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Turns the cannon direction.
    /// </summary>
    [SignalReceiver]
    public void Turn()
    {
        if (!CanReact()) return;

        // Vision stays off until the turn clip ends, when its end event calls
        // SetActiveState(true).
        SetVision(false);
        if (Orientation.CurrentOrientation == ObjectOrientation.Orientation.Left)
        {
            Orientation.TurnLeft();
        }
        else
        {
            Orientation.TurnRight();
        }

        sentryAnimation.PlayTurn();
    }

    /// <summary>
    /// Set the activation.
    /// </summary>
    /// <param name="active">If set to <c>true</c> active.</param>
    public void SetActive(bool active)
    {
        // Broken guns, and requests for the current stable state, change nothing. A request made
        // during a transition reverses it.
        if (state == State.Broken
            || (state == State.Active && active)
            || (state == State.Inactive && !active))
        {
            return;
        }

        if (active)
        {
            // If a deactivation is in progress, it is played backwards from the current frame
            // instead of playing the full activate clip.
            sentryAnimation.PlayActivate(state == State.Deactivating);
        }
        else
        {
            sentryAnimation.PlayDeactivate(state == State.Activating);
        }

        // During a transition vision is off, and the collider is too unless keepCollider. The
        // clip's end event later calls SetActiveState.
        state = active ? State.Activating : State.Deactivating;
        SetCollider(false);
        SetVision(false);
    }

    /// <summary>
    /// Sets the initial activation state.
    /// </summary>
    /// <param name="active">If set to <c>true</c> active.</param>
    public void SetActiveState(bool active)
    {
        // This is also the end handler of the transition and turn clips. It always overwrites
        // state, even Broken.
        state = active ? State.Active : State.Inactive;
        SetCollider(active);
        SetVision(active);
        if (active)
        {
            if (autoFiring)
            {
                // An auto-firing gun needs no vision; it aims and fires continuously.
                SetVision(false);
                Attacker.Aim();
                sentryAnimation.PlayFire();
            }
            else
            {
                sentryAnimation.PlayActiveIdle();
            }
        }
        else
        {
            sentryAnimation.InactiveIdle();
        }
    }

    /// <summary>
    /// Sets the vision.
    /// </summary>
    /// <param name="active">If set to <c>true</c> active.</param>
    private void SetVision(bool active)
    {
        // When enableVision is false, vision stays off whatever is requested.
        Vision.SetActive(enableVision && active);
    }

    /// <summary>
    /// Activates the collider.
    /// </summary>
    /// <param name="active">If set to <c>true</c> active.</param>
    private void SetCollider(bool active)
    {
        // With keepCollider the collider stays on in every state, including Broken.
        Collider.enabled = keepCollider || active;
    }

    /// <summary>
    /// Can react to signals and events.
    /// </summary>
    /// <returns><c>true</c> can react, <c>false</c> otherwise.</returns>
    private bool CanReact()
    {
        return state == State.Active;
    }
}
