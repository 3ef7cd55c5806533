using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Weapon.
/// </summary>
[DisallowMultipleComponent]
[RequireComponent(typeof(Attacker))]
public class Weapon : BaseComponent, IAttacker
{
	//----------[ Inspector fields ]----------

	[ReadOnly]

	[SerializeField]
	private WeaponState state = WeaponState.Idle;
	/// <summary>
	/// This is separate from the Attacker state. Most methods below forward to the Attacker.
	/// </summary>
	public WeaponState State
	{
		get { return state; }
		private set { state = value; }
	}                         // Current state of the weapon.

	public ReloadType ReloadType;   // Weapon reload mode.

	public Timer ReloadTimer;       // Time needed to reload.
	public Timer StaminaRefillTimer;

	[Tooltip("First magazine will be reused. If no magazine is provided, a empty mag will be used.")]
	public bool InfiniteMags = false;   // Does the gun have infinite magazines?
	[Tooltip("Magazine used as a template for all magazine used.")]
	public Magazine DefaultMag;       // Magazine to add to this weapon when initializing

	[SerializeField]
	private Magazine currentMagazine;   // Current magazine.

	[SerializeField]
	private Events events = new Events();               // Events fired by this component.

	//----------[ Local variables ]----------
	private Magazine nextMag;

	//----------[ Properties ]----------
	public Attacker Attack { get; private set; }

	//----------[ Properties ]----------
	public bool enabled { get { return base.enabled; } set { base.enabled = value; } }          // Enables/disables this weapon.
															   
	//----------[ Properties ]----------
	public bool IsEmpty { get { return currentMagazine.IsEmpty; } }           // Is the weapon empty?
	public bool AllowAttack
	{
		get { return Attack.AllowAttack; }
		set { Attack.AllowAttack = value; }
	}   // Enables/disables attacking from this weapon.

	//----------[ Methods ]----------

	protected override void OnCreate()
	{
		Attack = GetComponent<Attacker>();
	}

	/// <summary>
	/// Initializes this instance.
	/// </summary>
	public void Initialize()
	{
		// Initialize can run before OnCreate, so the Attacker is fetched here when still missing.
		if (Attack == null)//Do not initialize before awake. Awake will be called when this object is created on editor. This part should only be used on play mode or on game usage
		{
			Attack = GetComponent<Attacker>();
		}

		// The weapon always gets a fresh full copy of DefaultMag. A size of 0 depletes both the
		// weapon and the attacker.
		currentMagazine = GetMagazine();

		if (currentMagazine.IsEmpty)
		{
			Deplete();//Weapon has no mag or no mag size
		}
	}

	public void SetTarget(Transform newTarget)
	{
		Attack.SetTarget(newTarget);
	}

	public void SetVisibleTarget(Transform newTarget)
	{
		Attack.SetVisibleTarget(newTarget);
	}

	public void RemoveTarget()
	{
		Attack.RemoveTarget();
		// Only Firing drops to Idle. Idle(false) leaves the Attacker state to RemoveTarget.
		if (State == WeaponState.Firing)
			Idle(false);
	}

	public void RemoveVisibleTarget()
	{
		Attack.RemoveVisibleTarget();
	}

	/// <summary>
	/// Check if the direction of the origin is not pointing away from the target
	/// </summary>
	/// <returns><c>true</c>, if pointing way from target was contained, <c>false</c> otherwise.</returns>
	/// <param name="target">Target.</param>
	public bool TargetHasSameDirection(Transform target)
	{
		return Attack.TargetHasSameDirection(target);
	}

	/// <summary>
	/// Determines whether this instance is in aim range.
	/// </summary>
	/// <returns><c>true</c> if this instance is in aim range the specified target; otherwise, <c>false</c>.</returns>
	/// <param name="target">Target.</param>
	/// <param name="ignoreCollider">If set to <c>true</c> ignore collider.</param>
	public bool IsInAimRange(Transform target, bool ignoreCollider = false)
	{
		return Attack.IsInAimRange(target, ignoreCollider);
	}

	/// <summary>
	/// Determines whether this instance is in attack range.
	/// </summary>
	/// <returns><c>true</c> if this instance is in attack range the specified target; otherwise, <c>false</c>.</returns>
	/// <param name="target">Target.</param>
	/// <param name="ignoreCollider">If set to <c>true</c> ignore collider.</param>
	public bool IsInAttackRange(Transform target, bool ignoreCollider = false)
	{
		return Attack.IsInAttackRange(target, ignoreCollider);
	}

	/// <summary>
	/// Determines whether this instance is in damage range.
	/// </summary>
	/// <returns><c>true</c> if this instance is in damage range the specified target; otherwise, <c>false</c>.</returns>
	/// <param name="target">Target.</param>
	/// <param name="ignoreCollider">If set to <c>true</c> ignore collider.</param>
	public bool IsInDamageRange(Transform target, bool ignoreCollider = false)
	{
		return Attack.IsInDamageRange(target, ignoreCollider);
	}

	/// <summary>
	/// Determines whether this instance is in attack range when target moves
	/// </summary>
	/// <returns><c>true</c> if this instance is in moving attack range the specified target; otherwise, <c>false</c>.</returns>
	/// <param name="target">Target.</param>
	/// <param name="ignoreCollider">If set to <c>true</c> ignore collider.</param>
	public bool IsInMovingAttackRange(Transform target, bool ignoreCollider = false)
	{
		return Attack.IsInMovingAttackRange(target, ignoreCollider);;
	}

	/// <summary>
	/// Check to make sure the new target is closer than the actual target
	/// </summary>
	/// <returns><c>true</c>, if target was current is closer, <c>false</c> otherwise.</returns>
	/// <param name="target">Target.</param>
	public bool CloserThanCurrentTarget(Transform newTarget, bool ignoreCollider = false)
	{
		return Attack.CloserThanCurrentTarget(newTarget, ignoreCollider);
	}

	/// <summary>
	/// Attack from weapon.
	/// </summary>
	public void StartAttack()
	{
		Attack.StartAttack();
	}

	public void AttackHit()
	{
		Attack.AttackHit();
	}

	public void ApplyDamage(Transform target, float dmg = -1, float targetIndex = 0)
	{
		Attack.ApplyDamage(target, dmg, targetIndex);
	}

	/// <summary>
	/// Deplete this weapon and all its mags.
	/// </summary>
	public void Deplete()
	{
		State = WeaponState.Empty;
		Attack.Deplete();
	}

	/// <summary>
	/// Set the weapon in aim state.
	/// </summary>
	public void Aim()
	{
		// Aim is ignored while reloading, so the Attacker stays Busy until the reload ends.
		if (state != WeaponState.Reloading)
		{
			State = WeaponState.Idle;
			Attack.Aim();
		}
	}

	public void ForceAim()
	{
		// Unlike Aim, this overrides Reloading and Empty.
		State = WeaponState.Idle;
		Attack.ForceAim();
	}

	public void StopForceAim()
	{
		State = WeaponState.Idle;
		Attack.StopForceAim();
	}

	/// <summary>
	/// Set the weapon in idle state.
	/// </summary>
	public void Idle(bool setAttackIdle)
	{
		// Empty is never left through Idle.
		if (State != WeaponState.Empty)
		{
			State = WeaponState.Idle;
			if (setAttackIdle)
			{
				Attack.Idle();
			}
		}
	}

	/// <summary>
	/// Check if target has moved from previous position
	/// </summary>
	/// <param name="target"></param>
	/// <returns></returns>
	public bool IsTargetMoving(Transform target)
	{
		return Attack.IsTargetMoving(target);
	}

	public bool HasTarget()
	{
		return Attack.HasTarget();
	}

	public bool HasVisibleTarget()
	{
		return Attack.HasVisibleTarget();
	}
	#region Fire
	/// <summary>
	/// Fire from weapon.
	/// </summary>
	public void Fire()
	{
		if (!currentMagazine.IsEmpty)
		{
			State = WeaponState.Firing;
			currentMagazine.RemoveAmmo();
			events.OnFire.Invoke();
		}
		else
		{
			// With no ammo, the attacker is set Busy instead of firing.
			CheckMagazine();
		}
	}

	/// <summary>
	/// Checks the current magazine.
	/// </summary>
	private void CheckMagazine()
	{
		Attack.SetBusy();
		events.OnEmptyMag.Invoke();
	}
	#endregion

	#region Updates
	public void Update()
	{
		if (State == WeaponState.Reloading)
		{
			switch (ReloadType)
			{
				// Shell reloads advance only through ReloadShell calls.
				case ReloadType.ShellByShell:
					break;
				case ReloadType.Automatic:
				case ReloadType.Stamina:
					if (ReloadTimer.IsComplete())
					{
						// Idle(false) does not take the Attacker out of Busy.
						Idle(false);

						// nextMag is not cleared, so StartReload reuses it unless it is empty.
						currentMagazine = nextMag;

						ReloadTimer.Stop();

						events.OnReloaded.Invoke();
					}
					break;
				default:
					break;
			}
		}
		else if (State == WeaponState.Idle && ReloadType == ReloadType.Stamina && !currentMagazine.IsFull)
		{
			// Stamina mode refills one round at a time while idle and stops the timer once full.
			if (!StaminaRefillTimer.Started)
			{
				StaminaRefillTimer.Start();
			}
			else if (StaminaRefillTimer.IsComplete())
			{
				currentMagazine.AddAmmo();
				if (currentMagazine.IsFull)
					StaminaRefillTimer.Stop();
			}
		}
		else
		{
			// Firing, reloading, an empty weapon or a full mag stops the refill timer.
			StaminaRefillTimer.Stop();
		}
	}

	public void StartReload()
	{
		if (state != WeaponState.Reloading)
		{
			State = WeaponState.Reloading;
			Attack.SetBusy();

			ReloadTimer.Start();

			// A prepared nextMag is only replaced when it is empty.
			if (nextMag.IsEmpty)
			{
				nextMag = GetMagazine();
			}
		}
	}

	public void ReloadShell()
	{
		// Each call moves one round from nextMag to the current magazine, taking a new nextMag
		// when it runs out.
		if (!currentMagazine.IsFull)
		{
			if (nextMag.IsEmpty)
			{
				nextMag = GetMagazine();
			}

			nextMag.RemoveAmmo();
			currentMagazine.AddAmmo();
		}

		// This also runs when the mag was already full on entry.
		if (currentMagazine.IsFull)
		{
			Idle(false);
			events.OnReloaded.Invoke();
		}
	}
	#endregion

	/// <summary>
	/// Gets a new magazine to be used.
	/// </summary>
	/// <returns>The magazine.</returns>
	private Magazine GetMagazine()
	{
		// This returns a copy, so DefaultMag's own count never changes.
		return new Magazine(DefaultMag);
	}

	public bool IsTarget(Transform go)
	{
		return Attack.IsTarget(go);
	}

	#region Reset
	private void OnDespawned()
	{
		this.Reset<ResetWeapon, Weapon>(this);
	}

	public override IResetComponent<BaseComponent> Save()
	{
		ResetWeapon reset = new ResetWeapon();
		reset.Save(this);

		return reset;
	}

	private class ResetWeapon : ResetBaseComponent, IResetComponent<Weapon>
	{
		//Save any variables that can be changed or removed but have to be added again on a reset (despawn)
		public void Save(Weapon component)
		{
			base.Save(component);

			//no custom saves
		}

		//Set, add, remove or do something to all variables as desired to start with the last saved state
		//Don't change variables that are known to not have to be reset, just reset the changed ones
		public void Reset(Weapon component)
		{
			base.Reset(component);
			// The magazines are not touched here, only the state and the reload timer.
			component.state = WeaponState.Idle;
			component.ReloadTimer.Stop();
		}
	}
	#endregion

	[Serializable]
	private class Events
	{
		public UnityEvent OnFire;// Triggered when the weapon triggers the attack.
		public UnityEvent OnEmptyMag;// Triggered when no ammo is left in the current magazine.
		public UnityEvent OnEmptyWeapon;// Triggered when all the magazines are empty.
		public UnityEvent OnReloaded;// Triggered when the weapon is reloaded.
	}
}
