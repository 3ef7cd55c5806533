using System;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Target state machine: Idle or SetTarget leads to Aiming or Attacking, Attacking leads to
/// FinishAttack, and FinishAttack returns to Aiming after ANIMATION_DURATION. Idle and SetBusy
/// leave Depleted untouched.
/// </summary>
[DisallowMultipleComponent]
public class Attacker : BaseComponent, IAttacker
{
	private const float ANIMATION_DURATION = 1.0f;

	[SerializeField]
	[ReadOnly]
	private AttackerState state = AttackerState.Idle;

	//----------[ Fields ]----------
	public Transform SelfTarget = null;                 // Used to directly attack this object, never lost..
	public DamageType DamageType = DamageType.Bullet;   // Gun hit effect.                       

	[Range(0, 1)]
	public float NextTargetsDamageMultiplier = 1;       // A multiplyer for each individual target attacked.
	public bool DirectAim = true;                       // Directly aim at target, no ramp up in attack speed
	[Min(0)]
	public float AimRange = 1f;                         // Range to aim at target.
	[Min(0)]
	public float AttackRange = 1f;                      // Range to attack target.
	[Min(0)]
	public float DamageRange = 1f;                      // Range to damage target.
	[Min(0)]
	public float MovingAttackRange = 1f;                // The range to attack while target is moving
	[Min(1)]
	public float StopAimingTime = 1f;                   // The amount of time that the enemy waits to stop aiming after losing target.
	[Min(0.001f)]
	public float AttackFrequency = 1f;

	private Transform defaultOrigin = null;             // The default origin for aiming and attacking.
	public Transform AttackOrigin = null;               // The origin for aiming and attacking.
	public Trigger AttackTrigger = null;                // Reference to a trigger to start attacking.

	public LayerMask BlockingView = 0;                  // Views blocked by these layers.
	[Layer]
	public LayerMask PropLayer = 0;						// Layers checked for obstacles to hit
	public bool HitMultipleTargets = false;             // A attack that can hit multiple targets.
	[Range(2, 10)]
	public int MaxTargets = 0;                          // The max amount of targets to attack.
	public int RandomSeed;

	private bool allowAttack = true;

	public float Damage = 0;                            // The most amount of damage that this attack can do.
	public AnimationCurve DamageFalloff = null;         // Damage multiplier over the relative distance to the target.

	[SerializeField]
	private bool removeTargetOnKill;                    // Immediately remove target when killed

	[ReadOnly]
	public bool Targeting;                              // If there is a target in sight.

	[NonSerialized]
	public bool OverrideAimDirection = false;			// Use the direction to check for targets, instead of using distance

	[SerializeField]
	private Events events = new Events();               // Events fired by this component.

	private LineDetection detector = null;				// Used to detect obstacles for attacks.

	private float timeToAttack = 0;                     // The time it takes for an attack (interval).
	private float lastAttack = 0;                       // The last time an attack happened.
	private float attackTimer = 0;                      // The current time to wait before an attack

	private float stopAimTimer = 0; 		            // Timer to stop aiming after losing target.
	private int currentTargetIndex = 0;                 // The current target being attacked.
	private int currentTargetLayer = 0;                 // This is used to make sure that a single attack is applied to a single type

	//----------[ Local variables ]----------
	private static readonly Vector3 noPreviousPosition = new Vector2(float.MaxValue, float.MaxValue);
	/// <summary>
	/// Sentinel meaning no position has been sampled yet, so the first IsTargetMoving call has
	/// nothing to compare against.
	/// </summary>
	private Vector3 previousPosition = noPreviousPosition;

	private bool forceAim;

	//----------[ Properties ]----------
	public AttackerState State {
		get { return state; }
		// Only a real change restarts stopAimTimer, so writing the same state again keeps the wait
		// running.
		private set {
			if (state != value)
			{
				state = value;
				stopAimTimer = 0;
			}
		}
	}              // State of the attacker.

	public Transform Target { get; private set; }       // The current target of this component.

	public Transform VisibleTarget { get; private set; } // The current related object of this component.

	public bool RemoveTargetOnKill
	{
		get { return removeTargetOnKill; }
		set { removeTargetOnKill = value; }
	}              // Immediately remove target when killed.
	public bool AllowAttack
	{
		get { return allowAttack; }
		set { allowAttack = value; }
	}              // Enables/disables allowing attacks.
	public bool ForcedAim {
		get { return forceAim; }
	}

	#region Component

	//----------[ Methods ]----------
	protected override void OnAwake ()
	{
		// defaultOrigin keeps this fallback so ResetAttacker can restore it after AttackOrigin is
		// swapped at runtime.
		if (AttackOrigin == null)
		{
			AttackOrigin = transform;
		}

		defaultOrigin = AttackOrigin;

		// A curve with a single key evaluates to that key everywhere, so an empty falloff curve
		// gives full damage at any distance.
		if (DamageFalloff.length == 0)
		{
			DamageFalloff.AddKey(0, 1);
		}
	}

	private void Update()
	{
		switch (State)
		{
			case AttackerState.Aiming:
				bool hasTarget = Targeting && HasTarget();
				bool isInAimRange = IsInAimRange(Target, BlockingView, OverrideAimDirection);
				bool isInAttackRange = isInAimRange && IsInAttackRange(Target, BlockingView, OverrideAimDirection);
				attackTimer += Time.deltaTime;

				// In attack range, attack starts. In aim range but out of attack range, the
				// attacker keeps aiming. Out of aim range, the target is dropped unless aim is
				// forced.
				if (hasTarget && isInAttackRange)
				{
					StartAttack();
				}
				else if (hasTarget && !isInAimRange)
				{
					if (!forceAim)
					{
						RemoveTarget();
					}
				}
				else if (!hasTarget && !forceAim)
				{
					// Without a target, the attacker keeps aiming for StopAimingTime seconds
					// before going idle.
					stopAimTimer += Time.deltaTime;

					if (stopAimTimer >= StopAimingTime)
					{
						Idle();
						events.OnStopAiming.Invoke();
					}
				}
				break;

			// Each attack fires OnAttack after timeToAttack seconds. For example, AttackFrequency
			// 2 gives 0.5 s between attacks. The first one is immediate unless CheckAttackCooldown
			// reduced attackTimer.
			case AttackerState.Attacking:
				bool inAttackRange = IsInAimRange(Target, BlockingView, OverrideAimDirection) 
					&& IsInAttackRange(Target, BlockingView, OverrideAimDirection);

				if (Targeting && HasTarget() && inAttackRange)
				{
					attackTimer += Time.deltaTime;

					if (attackTimer >= timeToAttack)//attack start timer
					{
						lastAttack = Time.time;
						attackTimer = 0.0f;
						stopAimTimer = 0;

						events.OnAttack.Invoke();
					}
				}
				else
				{
					// The attacker goes through FinishAttack rather than straight back to Aiming.
					// The state change zeroes stopAimTimer, so the 1 s wait starts fresh.
					State = AttackerState.FinishAttack;
				}
				break;

			case AttackerState.FinishAttack:
				stopAimTimer += Time.deltaTime;
				if (stopAimTimer >= ANIMATION_DURATION)
				{
					Aim();
				}
				break;
		}
	}

	/// <summary>
	/// Deducts the remaining cooldown of the last attack from the attack timer.
	/// </summary>
	private void CheckAttackCooldown()
	{
		// Only the unfinished part of the last interval is charged. With timeToAttack 0.5 and the
		// last attack 0.2 s ago, cooldown is 0.3 and attackTimer drops from 0.5 to 0.2. A negative
		// elapsed time (lastAttack = MaxValue) or one past the interval charges nothing.
		float cooldown = Time.time - lastAttack; //time since last attack
		cooldown = (cooldown <= timeToAttack && cooldown >= 0) ? timeToAttack - cooldown : 0;//check if attack got off cooldown
		attackTimer = Mathf.Clamp(attackTimer - cooldown, 0, timeToAttack);//Deduct attackTimer with cooldown
	}

	public void ResetAttack()
	{
		// This makes Time.time - lastAttack negative, so the next StartAttack is not delayed by
		// any cooldown.
		lastAttack = float.MaxValue;
	}
	#endregion

	#region IAttacker
	/// <summary>
	/// Start attacking.
	/// </summary>
	public void StartAttack()
	{
		// This does nothing while attacks are disallowed, and the state stays unchanged.
		if (allowAttack)
		{
			currentTargetIndex = 0;
			// The inspector minimum of 0.001 keeps this finite, at most 1000 s between attacks.
			timeToAttack = 1.0f / AttackFrequency;
			attackTimer = timeToAttack;
			CheckAttackCooldown();
			State = AttackerState.Attacking;
			events.OnStartAttack.Invoke();
		}
	}

	/// <summary>
	/// Check if target is current object or its missle
	/// </summary>
	/// <returns></returns>
	public bool IsSelfAttack()
	{
		return SelfTarget != null && SelfTarget == Target;
	}

	public void SetTarget(Transform newTarget)
	{
		if (State != AttackerState.Depleted && newTarget != null)
		{
			// When DirectAim is off, an idle attacker aims first. Otherwise it attacks at once
			// unless it is already attacking.
			if (State == AttackerState.Idle && !DirectAim)
				State = AttackerState.Aiming;
			else if (State != AttackerState.Attacking)
				StartAttack();

			Targeting = true;
			stopAimTimer = 0;
			forceAim = false;

			// Reassigning the same target still clears stopAimTimer and forceAim, but raises
			// OnTargetAcquired only for a new target.
			if (Target != newTarget)
			{
				Target = newTarget;

				events.OnTargetAcquired.Invoke();
			}
		}
	}

	public void SetVisibleTarget(Transform newTarget)
	{
		VisibleTarget = newTarget;
	}

	public bool IsTarget(Transform tr)
	{
		return Target == tr;
	}

	public void RemoveTarget()
	{
		if (Targeting)
		{
			// Idle, Depleted and Busy are kept. Any other state becomes Attacking, whose next
			// Update finds no target and moves to FinishAttack.
			if (State != AttackerState.Idle && State != AttackerState.Depleted && State != AttackerState.Busy)
				State = AttackerState.Attacking;
			Targeting = false;
			Target = null;

			events.OnTargetLost.Invoke();
		}
	}

	public void RemoveVisibleTarget()
	{
		VisibleTarget = null;
	}
	#endregion

	#region Damage

	/// <summary>
	/// The attack hit someting unexpected, but still effect something nearby anyway.
	/// </summary>
	public void AttackHit()
	{
		//Save layer of original target to verify that a attack happens only on objects of the same layer
		if (Target != null)
		{
			// With no target, the layer from the previous hit is reused.
			currentTargetLayer = Target.gameObject.layer;
		}

		if (HitMultipleTargets)
		{
			// This count is consumed by ApplyDamage(GameObject) and capped by MaxTargets.
			currentTargetIndex = 0;

			// AttackTrigger.Detection must be a LineDetection, or the cast throws.
			if (detector == null)
				detector = (LineDetection)AttackTrigger.Detection;

			// For example, DamageRange 1 sets the detector distance to 1.5.
			float distance = DamageRange + .5f;//make sure obstacles are on range: trigger detection uses <= and range is from .5 to 1.5: <= .5 isn't detected

			if (Target != null)
			{
				//Remove props from detection
				AttackTrigger.Detection.ObtsaclesLayers = PropLayer == Target.gameObject.layer ? AttackTrigger.Detection.ObtsaclesLayers.RemoveLayer(PropLayer) : AttackTrigger.Detection.ObtsaclesLayers.AddLayer(PropLayer);
			}
			detector.UseDirectionForObstacles = false;//Always check origin
			detector.Origin = AttackOrigin;
			detector.CheckObstaclesOrigin = AttackOrigin;
			detector.Distance = distance;

			if (Target == null)
			{
				// With no target, the attack sweeps along the local right axis.
				detector.Direction = transform.TransformDirection(Vector3.right);
				AttackTrigger.StartManualTrigger();
				return;
			}

			if (OverrideAimDirection)
			{
				detector.Direction = AttackOrigin.right;
				detector.UseDirectionForObstacles = true;
				AttackTrigger.StartManualTrigger();
				return;
			}

			CapsuleCollider2D capsule;
			// The capsule position is preferred, then the collider bounds centre. Without a
			// collider, only the target itself is damaged.
			if (Target.GetComponent(out capsule))
			{
				detector.Direction = capsule.GetPosition() - detector.Origin.position;
				AttackTrigger.StartManualTrigger();
			}
			else if (Target.GetComponent(out Collider2D targetCollider))//Get direction for collider
			{
				detector.Direction = targetCollider.bounds.center - detector.Origin.position;
				AttackTrigger.StartManualTrigger();
			}
			else//Invalid collider
			{
				ApplyDamage(Target);//Only point the target. Cannot hit multiple targets without colider
			}
		}
		else
		{
			ApplyDamage(Target);//Only point the target. Cannot hit multiple targets without colider
		}
	}

	/// <summary>
	/// Applies the damage.
	/// </summary>
	/// <param name="go">Go.</param>
	public void ApplyDamage(GameObject go)
	{
		// This limits damage to MaxTargets objects per hit, all on the original target's layer.
		// The index also scales damage down for later targets.
		if ((currentTargetIndex < MaxTargets) && (currentTargetLayer == go.layer))//Check for obstacles
		{
			ApplyDamage(go.transform, targetIndex: currentTargetIndex);
			currentTargetIndex++;
		}
	}

	public void ApplyDamage(Transform damageTarget, float dmg = -1, float targetIndex = 0)
	{
		//Check if target is not obstructed
		if (IsInDamageRange(damageTarget, BlockingView, OverrideAimDirection) 
			&& damageTarget.GetComponentInChildren(out Health targetHealth))
		{
			if (targetHealth == null)
			{
				Debug.LogException(new Exception(damageTarget.gameObject.name + " health is null"));
				return;
			}

			// The distance ignores colliders, so it is measured to the target's position.
			float distance = GetTargetDistance(damageTarget, true);

			if (dmg < 0)
			{
				// For example, Damage 10, multiplier 0.5, targetIndex 2 and a flat curve give 10 ×
				// 0.25 × 1 = 2.5. The distance ratio is clamped to 0..1.
				dmg = Damage * Mathf.Pow(NextTargetsDamageMultiplier, targetIndex) * DamageFalloff.Evaluate(Mathf.Clamp01(distance / DamageRange));
			}


			targetHealth.ReceiveDamage(dmg, transform, DamageType);//Apply Damage

			if (targetHealth.IsDead || !targetHealth.gameObject.activeInHierarchy)//check IsDead since OnDeath can be a delayed event and have delays
			{
				if (Target == damageTarget)//Removes the target if dead, in range and equal to this target 
				{
					// RemoveTarget raises OnTargetLost and may change state. The other branch
					// clears the target silently.
					if (removeTargetOnKill)
					{
						RemoveTarget();
					}
					else
					{
						//Stop following target when dies unless, it dies throw RemoveTargetOnKill
						Target = null;
						Targeting = false;
					}
				}
			}
		}
	}


	#endregion

	#region StairsCheck

	public bool ShouldUseStairs(StairPosition relativePosition, Vector3 position)
	{
		return false;
	}

	#endregion

	/// <summary>
	/// Selects the damage mode.
	/// </summary>
	/// <returns>The damage.</returns>
	/// <param name="chances">Chances.</param>
	private DamageMode SelectDamage(params float[] chances)
	{
		// Only the first three chances are read, so fewer than three throws. Index i is cast to
		// DamageMode, so the order must match the enum.
		DamageMode r = DamageMode.Default;
		float total = 0.0f;

		for (int i = 0; i < 3; i++)
		{
			total += chances[i];
		}

		// Incrementing the seed makes consecutive calls differ. ResetAttacker restores it, so the
		// sequence repeats after a respawn.
		float value = MathHelper.RandomRange(0, total, RandomSeed++);

		float s = 0f;
		// The first index whose running sum exceeds the value wins. For example, chances 1, 1, 2
		// and value 2.5 give sums 1, 2, 4, so index 2. If no sum exceeds the value, Default is
		// kept.
		for (int i = 0; i < 3; i++)
		{
			s += chances[i];
			if (value < s)
			{
				r = (DamageMode)i;
				break;
			}
		}

		return r;
	} 

	public void Deplete()
	{
		State = AttackerState.Depleted;
	}

	/// <summary>
	/// Forced aim keeps aiming with no target and keeps an out-of-range target from being dropped.
	/// </summary>
	public void ForceAim ()
	{
		Aim();
		forceAim = true;
	}

	public void StopForceAim()
	{
		// The attacker goes idle only if it is still aiming with no live target. Otherwise only
		// the flag is cleared.
		if (state == AttackerState.Aiming && forceAim && !HasTarget())
			Idle();

		forceAim = false;
	}

	public void Idle()
	{
		if (State != AttackerState.Depleted)
		{
			State = AttackerState.Idle;
			attackTimer = 0;
		}
	}

	public void SetBusy()
	{
		if (State != AttackerState.Depleted)
		{
			State = AttackerState.Busy;
			attackTimer = 0;
		}
	}

	public bool HasTarget()
	{
		// A live target needs an active, not-dead Health in its children. Non-character objects
		// tagged CannotAttack never count.
		if (Target != null)
		{

			//If target cant attack and it isn't a character, it is a HideableObject
			if (!Target.HasAnyTags(Tag.Character) && Target.HasAnyTags(Tag.CannotAttack)) 
			{
				return false;
			}

			Health targetHealth;

			return Target.GetComponentInChildren(out targetHealth)//has health
				&& targetHealth.gameObject.activeInHierarchy //health is enabled
				&& !targetHealth.IsDead;//not dead
		}

		return false;
	}

	public bool HasVisibleTarget()
	{
		return VisibleTarget != null;
	}

	/// <summary>
	/// Check if target has moved from previous position
	/// </summary>
	/// <param name="target"></param>
	/// <returns></returns>
	public bool IsTargetMoving(Transform target)
	{
		Moveable moveable;

		//Check based on state bhyavior for characters.
		//This approach also works for HideableObject and other types of Tags, but it has flaws
		if (target.GetComponentInChildren(out moveable))
		{
			bool canMove = false;
			if (target.GetComponentInChildren(out CharacterBehaviour behaviour))
			{
				canMove = behaviour.State != BehaviourState.Attacked;
			}

			return !canMove || (
				moveable.State == MoveableState.Moving
				|| moveable.State == MoveableState.Climbing
				|| moveable.State == MoveableState.Stepping
				|| moveable.State == MoveableState.StartClimbing);
		}

		//Position change method does not work for characters.
		//Between phisics a character position can be exactly the same, which, since the character
		//is detected between physics updates, a position exacly the same
		//makes HasMoved compare false even though the target has moved.
		if (previousPosition == noPreviousPosition)
		{
			// The first sample reports not moving.
			previousPosition = target.position;
		}

		bool hasMoved = (previousPosition != target.position);

		previousPosition = target.position;

		return hasMoved;
	}

	/// <summary>
	/// Check to make sure the new target is closer than the actual target
	/// </summary>
	/// <returns><c>true</c>, if target was current is closer, <c>false</c> otherwise.</returns>
	/// <param name="target">Target.</param>
	public bool IsCloserThanCurrentTarget(Transform newTarget, bool ignoreCollider = false)
	{
		// With no live target, or when the target is the same one, the new target counts as
		// closer. A tie does not.
		if (HasTarget() && !IsTarget(newTarget))
		{
			float currenTargetDistance = GetTargetDistance(Target);

			return GetTargetDistance(newTarget) < currenTargetDistance;
		}
		return true;
	}

	/// <summary>
	/// Determines whether this instance is in aim range.
	/// </summary>
	/// <returns><c>true</c> if this instance is in aim range the specified target; otherwise, <c>false</c>.</returns>
	/// <param name="target">Target.</param>
	/// <param name="ignoreCollider">If set to <c>true</c> ignore collider.</param>
	public bool IsInAimRange(Transform target, LayerMask blockView, bool overrideDirection = false)
	{
		if (target == null)
			return false;

		// SelfTarget skips range and view checks entirely.
		if (target == SelfTarget)//Can always target self
			return true;

		if (overrideDirection)
		{
			// The distance is measured along AttackOrigin.right instead of straight to the target.
			return DetectionHelper.GetObjectDistanceFromDirection(AttackOrigin.position, target, AttackOrigin.right, blockView) <= AimRange;
		}
		return DetectionHelper.ObjectInRange(AttackOrigin.position, target, AimRange, blockView);
	}

	public bool IsInAimRange(Transform target, bool ignoreCollider = false)
	{
		return DetectionHelper.ObjectInRange(AttackOrigin.position, target, AimRange, ignoreCollider);
	}

	/// <summary>
	/// Check if the direction of the origin is not pointing away from the target
	/// </summary>
	/// <returns><c>true</c>, if pointing way from target was contained, <c>false</c> otherwise.</returns>
	/// <param name="target">Target.</param>
	public bool TargetHasSameDirection(Transform target)
	{
		if (target != null)
		{
			// This is true only when the forwards are parallel within 0.0001 of a dot product of
			// 1. SelfTarget must be set.
			var dot = Vector3.Dot(SelfTarget.forward.normalized, target.forward.normalized);
			return Math.Abs(dot - 1) < 0.0001f;
		}
		return false;
	}

	/// <summary>
	/// Check if the target is in front of self target, not using a line detection
	/// </summary>
	/// <returns><c>true</c>, if in front was ised, <c>false</c> otherwise.</returns>
	/// <param name="target">Target.</param>
	public bool IsInFront(Transform target)
	{
		//Check if has object and target is not self. target != selfTarget is already checked with float values
		return target != null && SelfTarget.InverseTransformPoint(target.position).x >= 0;
	}

	/// <summary>
	/// Determines whether this instance is in attack range.
	/// </summary>
	/// <returns><c>true</c> if this instance is in attack range the specified target; otherwise, <c>false</c>.</returns>
	/// <param name="target">Target.</param>
	/// <param name="ignoreCollider">If set to <c>true</c> ignore collider.</param>
	
	public bool IsInAttackRange(Transform target, LayerMask blockView, bool overrideDirection = false)
	{
		if (target == null)
			return false;

		if (target == SelfTarget)//Can always target self
			return true;

		if (overrideDirection)
		{
			return DetectionHelper.GetObjectDistanceFromDirection(AttackOrigin.position, target, AttackOrigin.right, blockView) <= AttackRange;
		}


		return DetectionHelper.ObjectInRange(AttackOrigin.position, target, AttackRange, blockView);
	}

	public bool IsInAttackRange(Transform target, bool ignoreCollider = false)
	{
		if (target != null && target == SelfTarget)//Can always target self
			return true;

		return DetectionHelper.ObjectInRange(AttackOrigin.position, target, AttackRange, ignoreCollider);
	}

	bool IsInDamageRange(Transform target, LayerMask blockView, bool overrideDirection = false)
	{
		if (target == null)
			return false;

		if (target == SelfTarget)//Can always target self
			return true;


		if (overrideDirection)
		{
			return DetectionHelper.GetObjectDistanceFromDirection(AttackOrigin.position, target, AttackOrigin.right, blockView) <= DamageRange;
		}

		return DetectionHelper.ObjectInRange(AttackOrigin.position, target, DamageRange, blockView);
	}

	public bool IsInDamageRange(Transform target, bool ignoreCollider = false)
	{
		if (target != null && target == SelfTarget)//Can always target self
			return true;

		return DetectionHelper.ObjectInRange(AttackOrigin.position, target, DamageRange, ignoreCollider);
	}

	/// <summary>
	/// Determines whether this instance is in attack range when target moves
	/// </summary>
	/// <returns><c>true</c> if this instance is in moving attack range the specified target; otherwise, <c>false</c>.</returns>
	/// <param name="target">Target.</param>
	/// <param name="ignoreCollider">If set to <c>true</c> ignore collider.</param>
	public bool IsInMovingAttackRange(Transform target, bool ignoreCollider = false)
	{
		if (target != null && target == SelfTarget)//Can always target self
			return true;

		return DetectionHelper.ObjectInRange(AttackOrigin.position, target, MovingAttackRange, ignoreCollider);
	}

	/// <summary>
	/// Check to make sure the new target is closer than the actual target
	/// </summary>
	/// <returns><c>true</c>, if target was current is closer, <c>false</c> otherwise.</returns>
	/// <param name="target">Target.</param>
	public bool CloserThanCurrentTarget(Transform newTarget, bool ignoreCollider = false)
	{
		// Unlike IsCloserThanCurrentTarget, ties count as closer here and the current target is
		// not checked for being alive.
		float targetDistance = DetectionHelper.GetObjectDistance(AttackOrigin.position, Target, ignoreCollider);

		float newTargetDistance = DetectionHelper.GetObjectDistance(AttackOrigin.position, newTarget, ignoreCollider);

		return newTargetDistance <= targetDistance;
	}

	public float GetTargetDistance(Transform target, bool ignoreCollider = false)
	{
		return DetectionHelper.GetObjectDistance(AttackOrigin.position, target, ignoreCollider);
	}

	public void Aim()
	{
		State = AttackerState.Aiming;	
		AllowAttack = true;
	}


	#region Reset
	private void OnDespawned()
	{
		this.Reset<ResetAttacker, Attacker>(this);
	}

	public override IResetComponent<BaseComponent> Save()
	{
		ResetAttacker reset = new ResetAttacker();
		reset.Save(this);

		return reset;
	}

	/// <summary>
	/// Save snapshots the tunables. Reset restores them and clears all runtime state.
	/// </summary>
	protected class ResetAttacker : ResetBaseComponent, IResetComponent<Attacker>
	{
		bool directAim;
		float aimRange, dmgRange, attackRange, stopAimingTime, timeToAttack;

		int randomSeed;

		public void Save(Attacker component)
		{
			base.Save(component);

			directAim = component.DirectAim;

			aimRange = component.AimRange;
			attackRange = component.AttackRange;
			dmgRange = component.DamageRange;
			stopAimingTime = component.StopAimingTime;
			timeToAttack = component.timeToAttack;

			randomSeed = component.RandomSeed;
		}

		public void Reset(Attacker component)
		{
			base.Reset(component);

			component.AttackOrigin = component.defaultOrigin;
			component.OverrideAimDirection = false;
			// The backing field is written directly, so the State setter's side effects are
			// skipped. stopAimTimer is cleared below instead.
			component.state = AttackerState.Idle;
			component.DirectAim = directAim;
			component.forceAim = false;

			component.AimRange = aimRange;
			component.AttackRange = attackRange;
			component.DamageRange = dmgRange;
			component.StopAimingTime = stopAimingTime;

			component.Target = null;
			component.Targeting = false;
			component.allowAttack = true;

			component.timeToAttack = timeToAttack;
			// This makes the first attack after a respawn free of cooldown, as ResetAttack does.
			component.lastAttack = float.MaxValue;
			component.attackTimer = 0;
			component.stopAimTimer = 0;

			component.currentTargetIndex = 0;

			component.previousPosition = new Vector2(float.MaxValue, float.MaxValue);

			component.RandomSeed = randomSeed;
		}
	}
	#endregion

	[Serializable]
	private class Events
	{
		public UnityEvent OnTargetAcquired;
		public UnityEvent OnTargetLost; // Triggered when a target is lost during an attack.

		public UnityEvent OnTargetMissed; // Triggered when an attack fails to find a suitable target.

		public UnityEvent OnStartAttack;  // Triggered when a attack start.
		public UnityEvent OnAttack;       // Triggered when an attack happens.
		public UnityEvent OnStopAiming;	  // The attacker stopped aiming at target
	}
}
