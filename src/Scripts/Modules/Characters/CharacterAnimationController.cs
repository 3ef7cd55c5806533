/*
 * Keeps a character's sprite animation in step with its behaviour, using a second effect animator
 * that overlays clips on the main one. OnAwake hooks the main animator's play and complete events
 * so that any clip change clears the effect layer. Initialize then points the effect animator at
 * the shared library and loads animation and sound sets from the serialized asset; it needs
 * EffectEventHandler, which OnAwake creates. While stepping or starting a climb, Update moves the
 * character root by each frame's change in the stepOver offset and shifts the renderers back by
 * the same amount; ResetStepping undoes all of this. Death spawns a pooled corpse, and Save and
 * the nested reset class carry the stand index and step position back on despawn.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// TBehaviour is the behaviour this controller reads and drives. TAsset is the type the serialized
/// asset is cast to in Initialize. The abstract members are the hooks each character type must
/// implement, even if only as empty bodies.
/// </summary>
public abstract class CharacterAnimationController<TBehaviour, TAsset> : BehaviourAnimationController<TBehaviour>, ICharacter, ISelection, ISpawnable where TBehaviour : CharacterBehaviour where TAsset : CharacterAsset
{
	public abstract void OnSacrificeStart();

	public abstract void OnSpawn(Parameters param = null);

	public abstract void PlayTurn();

	public abstract void PlayRandomIdle();

	public abstract void OnScreamStart(Vector3 screamPosition);

	public abstract void OnScreamEnd();

	public abstract void OnScared();

	public abstract void OnDirectionChange();

	public abstract void OnSpeedChange();

	public abstract void OnMagazineEmpty();

	public abstract void OnWeaponEmpty();

	public abstract void OnStuck();

	public abstract void OnImminentFall();

	public abstract void OnFall();

	public abstract void OnApplyForce();

	public abstract void OnMovingObject(bool onMovingObject);

	public abstract void OnStep();

	public abstract void OnClimb();

	public abstract void OnStartClimbing();

	public abstract void CanClimbWall();

	public abstract void CannotClimbWall();

	public abstract void CanStepOverWall();

	public abstract void OnInteractNearby(GameObject interact);

	public abstract void OnVision(GameObject target);

	public abstract void OnVisionLost(GameObject target);

	public abstract void OnDanger(GameObject dangerGo);

	public abstract void OnWakeUp(GameObject waker);

	public abstract void OnAlert(GameObject alert);

	public abstract void OnAlert(GameObject alert, Vector3 position, float radius);

	public abstract void OnIdle();

	public abstract void WillExplodeNearby(Vector3 position, float radius);

	public abstract void OnTargetAcquired();

	public abstract void OnTargetLost();

	public abstract void OnStopAiming();

	public abstract void OnGrabbed(Transform assailant);

	public abstract void OnAttackStart();

	public abstract void OnAttack();

	public abstract void OnAttackHit();

	public abstract void OnTargetMissed();

	public abstract void OnAttackStop();

	public abstract void OnReloaded();

	public abstract void OnDie(Parameters param = null);

	public abstract void Mutate(CharacterMutation mutation);

	public abstract void OnMutationStart(CharacterMutation mutation, bool playAnimation);

	public abstract void ApplyMutationEffect(CharacterMutation effect);

	public abstract void Select();

	public abstract void DeSelect();

	public abstract void AfterHitGround();

	public abstract void AfterSpawn();

	public abstract void StartSpit();

	public abstract void OnSpit();

	public abstract void StopSpit();

	/// <summary>
	/// Second animator layered over the main one for overlay clips, such as the "_blood" clips
	/// played by PlayBlood.
	/// </summary>
	public SpriteAnimator EffectAnimator
	{
		get
		{
			return this.effectAnimator;
		}
	}

	/// <summary>
	/// Created in OnAwake, so it is null until then; Initialize and OnEnable both use it.
	/// </summary>
	public AnimationEventHandler EffectEventHandler { get; private set; }

	public TAsset SharedAsset { get; private set; }

	protected override void OnAwake()
	{
		base.OnAwake();
		// Cache the authored selection position so that ResetStepping can restore it.
		this.defaultSelectionPos = this.selection.localPosition;
		// Starting or finishing any main clip runs AnimationChanged, so an effect clip never
		// outlives the main clip it was played with.
		base.Animator.Animator.AnimationCompleted += this.AnimationChanged;
		base.Animator.Animator.AnimationPlayed += this.AnimationChanged;
		// The end delegate first lifts any play lock held by the effect animator and only then
		// fires the registered end events; EffectEndEventHandler repeats this same order.
		this.EffectEventHandler = new AnimationEventHandler(this.EffectAnimator, delegate(tk2dSpriteAnimator spriteAnimator, tk2dSpriteAnimationClip clip, int frameNum)
		{
			this.EffectEventHandler.TriggerEventHandler(spriteAnimator, clip, frameNum);
		}, delegate(tk2dSpriteAnimator spriteAnimator, tk2dSpriteAnimationClip clip)
		{
			this.CancelPreventOtherAnimation(this.EffectAnimator);
			this.EffectEventHandler.EndEventHandler(spriteAnimator, clip);
		});
	}

	public override void Initialize()
	{
		// When CanExecute is false nothing is initialized; subclasses repeat this check before
		// their own setup.
		if (!base.CanExecute)
		{
			return;
		}
		base.Initialize();
		// The effect layer shares the main library and starts hidden until an effect clip is
		// played.
		this.EffectAnimator.SetDefaultEvents(this.EffectEventHandler);
		this.EffectAnimator.Library = base.AnimationLibrary;
		this.EffectAnimator.Renderer.enabled = false;
		// The serialized asset must hold a TAsset. Otherwise the as-cast yields null and the next
		// line throws.
		this.SharedAsset = (this.asset.Asset as TAsset);
		this.CurrentAnimationAsset = this.SharedAsset.Animations;
		this.CurrentSoundAsset = this.SharedAsset.Sounds;
		// Clips can carry "disable_senses" and "enable_senses" frame events to switch the
		// behaviour's senses off and back on partway through an animation.
		base.EventHandler.RegisterTriggerEvent("disable_senses", delegate()
		{
			this.Behaviour.EnableSenses(false);
		}, false);
		base.EventHandler.RegisterTriggerEvent("enable_senses", delegate()
		{
			this.Behaviour.EnableSenses(true);
		}, false);
	}

	/// <summary>
	/// Subclasses call this after setting CurrentAnimationAsset. It picks one stand variant at
	/// random and caches clips by name. With 3 stand clips, Random.Range(0, 3) returns 0, 1 or 2
	/// because the int upper bound is exclusive. With no stand settings or no clips, the index is 0
	/// and the clip named "stand" is used.
	/// </summary>
	protected void InitializeAnimations(CharacterAnimationAsset animationAsset)
	{
		AnimationSettings stand = animationAsset[Animations.Stand];
		this.SharedAnimIndex = (stand != null && stand.HasClips()) ? UnityEngine.Random.Range(0, stand.Clips.Length) : 0;
		this.Empty = base.GetAnimationClip("empty");
		this.Spawn = base.GetAnimationClip("spawn");
		this.Stand = (stand != null && stand.HasClips()) ? base.GetAnimationClipAt(stand, this.SharedAnimIndex) : base.GetAnimationClip("stand");
		this.Walk = base.GetAnimationClip("walk");
		this.Run = base.GetAnimationClip("run");
		this.Sprint = base.GetAnimationClip("sprint");
		this.Stepover = base.GetAnimationClip("stepover");
		this.StepoverSprint = base.GetAnimationClip("stepover_sprint");
		this.FallAnimation = base.GetAnimationClip("fall");
		this.FallLandingHigh = base.GetAnimationClip("fall_landing_high");
		this.FallLandingLow = base.GetAnimationClip("fall_landing_low");
		this.FallLandingSprint = base.GetAnimationClip("fall_landing_sprint");
	}

	/// <summary>
	/// Clears the effect layer: playing the empty clip replaces any running effect, which is then
	/// stopped and hidden. Both libraries go back to the default, which also undoes an override
	/// made by OnDamage. Does nothing while the component is disabled.
	/// </summary>
	protected virtual void AnimationChanged(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		if (!base.enabled)
		{
			return;
		}
		this.EffectAnimator.ForcePlay(this.Empty, false, false);
		this.EffectAnimator.Stop();
		this.EffectAnimator.Renderer.enabled = false;
		// The chained assignment sets the main library first and then copies the same default
		// library to the effect animator.
		this.EffectAnimator.Library = (base.AnimationLibrary = base.DefaultAnimationLibrary);
	}

	public override void SetActive(bool state)
	{
		base.SetActive(state);
		// The effect animator's GameObject follows the controller's active state.
		this.EffectAnimator.gameObject.SetActive(state);
	}

	public void EffectTriggerEventHandler(tk2dSpriteAnimator spriteAnimator, tk2dSpriteAnimationClip clip, int frameNum)
	{
		this.EffectEventHandler.TriggerEventHandler(spriteAnimator, clip, frameNum);
	}

	public void EffectEndEventHandler(tk2dSpriteAnimator spriteAnimator, tk2dSpriteAnimationClip clip)
	{
		this.CancelPreventOtherAnimation(this.EffectAnimator);
		this.EffectEventHandler.EndEventHandler(spriteAnimator, clip);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		this.EffectEventHandler.Activate();
	}

	/// <summary>
	/// Returns to a randomly chosen stand clip once a random idle clip has finished.
	/// </summary>
	public virtual void OnRandomIdleEnd()
	{
		this.Play(this.CurrentAnimationAsset[Animations.Stand].GetRandom(), null, false, true);
	}

	public override string SortingLayer
	{
		get
		{
			return base.Animator.Renderer.sortingLayerName;
		}
		set
		{
			// The setter updates both renderers so the effect layer stays in the same sorting
			// layer. The getter reads only the main renderer.
			base.SortingLayer = value;
			this.EffectAnimator.Renderer.sortingLayerName = value;
		}
	}

	public virtual void AfterStepping(bool move)
	{
		this.ResetStepping();
	}

	public virtual void OnStartPatroll(bool ignoreSenses)
	{
	}

	public virtual void StartJump()
	{
	}

	public virtual void JumpFall()
	{
	}

	public virtual void OnJump()
	{
	}

	/// <summary>
	/// Hit reactions are skipped when the character is frozen, when there is no damage data, when
	/// it is being pushed, or when it is not grounded.
	/// </summary>
	public virtual void OnDamage(Parameters lastDamages = null)
	{
		if (this.Behaviour.Frozen || lastDamages == null || this.Behaviour.Mover.State == MoveableState.Pushed || !this.Behaviour.Mover.IsGrounded)
		{
			return;
		}
		// Clear any stepping offsets before the hit clip interrupts the current one.
		this.ResetStepping();
		DamageType value = lastDamages.GetValue<DamageType>("DamageType");
		// The DamageType value picks the entry in HitAnimations, falling back to
		// DefaultHitAnimation for types that have no entry.
		AnimationSettings animationSettings = this.CurrentAnimationAsset.HitAnimations.ContainsKey(value) ? this.CurrentAnimationAsset.HitAnimations[value] : this.CurrentAnimationAsset.DefaultHitAnimation;
		if (animationSettings.PlayAnimation)
		{
			// A library override applies to both animators and stays until AnimationChanged
			// restores the default on the next clip change.
			if (animationSettings.OverrideLibrary)
			{
				base.AnimationLibrary = animationSettings.Library;
				this.EffectAnimator.Library = base.AnimationLibrary;
			}
			tk2dSpriteAnimationClip animationClip = this.GetRandomAnimationClip(animationSettings, null);
			this.ForcePlay(animationClip, null, false, false, true);
		}
		// The hit sound plays even when PlayAnimation is false, but only for damage types that
		// have an entry.
		if (this.CurrentSoundAsset.HitSounds.ContainsKey(value))
		{
			SoundManager.PlayOneShot(this.CurrentSoundAsset.HitSounds[value], default(Vector3));
		}
	}

	public override void EnableAnimationEvents(bool state)
	{
		base.EnableAnimationEvents(state);
		this.EffectEventHandler.Enabled = state;
	}

	/// <summary>
	/// altAnimator is ignored. Both the main and the effect animator are stopped, and the effect
	/// layer is hidden.
	/// </summary>
	public override void Stop(SpriteAnimator altAnimator = null)
	{
		base.Stop(base.Animator);
		base.Stop(this.EffectAnimator);
		this.EffectAnimator.Renderer.enabled = false;
	}

	/// <summary>
	/// Plays the main clip's blood variant on the effect layer; for example, a current clip "walk"
	/// plays "walk_blood". Rotation and offset are reset so the overlay lines up with the main
	/// sprite.
	/// </summary>
	private void PlayBlood()
	{
		this.EffectAnimator.transform.localRotation = Quaternion.identity;
		this.ForcePlay(base.Animator.CurrentClip.name + "_blood", this.EffectAnimator, false, false, true);
		this.EffectAnimator.transform.localPosition = CharacterAnimationController<TBehaviour, TAsset>.DefaultRendererOffset;
	}

	protected virtual void Update()
	{
		this.UpdateStepping();
	}

	/// <summary>
	/// The landing clip depends on impact velocity. For example, 6.9 plays FallLandingLow and 7
	/// plays FallLandingHigh. On a moving object even 12 stays low.
	/// </summary>
	public virtual void OnHitGround(float velocity)
	{
		tk2dSpriteAnimationClip clip = this.FallLandingLow;
		this.ResetStepping();
		if (!this.Behaviour.Mover.OnMovingObject && velocity >= 7f)
		{
			clip = this.FallLandingHigh;
		}
		this.ForcePlay(clip, null, false, false, true);
	}

	public virtual void OnHitWall(Vector2 normal)
	{
	}

	/// <summary>
	/// Undoes all stepping offsets: root tracking, both renderers, the stepOver and selection
	/// transforms, and any play lock.
	/// </summary>
	public virtual void ResetStepping()
	{
		if (!base.CanExecute)
		{
			return;
		}
		// Zeroing this together with stepOver means the next UpdateStepPosition starts measuring
		// from the origin, not from a stale offset.
		this.previousStepPos = Vector3.zero;
		this.Animator.Renderer.transform.localPosition = CharacterAnimationController<TBehaviour, TAsset>.DefaultRendererOffset;
		this.EffectAnimator.transform.localPosition = CharacterAnimationController<TBehaviour, TAsset>.DefaultRendererOffset;
		this.stepOver.localPosition = Vector3.zero;
		this.selection.localPosition = this.defaultSelectionPos;
		this.CancelPreventOtherAnimation(null);
	}

	/// <summary>
	/// Step tracking runs only in the Stepping and StartClimbing states.
	/// </summary>
	protected virtual void UpdateStepping()
	{
		if (this.Behaviour.Mover.State == MoveableState.Stepping || this.Behaviour.Mover.State == MoveableState.StartClimbing)
		{
			this.UpdateStepPosition();
		}
	}

	/// <summary>
	/// Moves the character by how far stepOver has moved since the last call and shifts both
	/// renderers back by that same local amount. For example, if stepOver goes from (0,0,0) to
	/// (0,0.1,0), the root moves 0.1 along its own up axis and the animators' local y drops by 0.1.
	/// </summary>
	private void UpdateStepPosition()
	{
		if (this.previousStepPos != this.stepOver.localPosition)
		{
			Vector3 direction = this.stepOver.localPosition - this.previousStepPos;
			// TransformDirection converts the local offset into world space, so the movement
			// follows the character's rotation.
			this.Behaviour.transform.position += this.Behaviour.transform.TransformDirection(direction);
			this.Animator.transform.localPosition -= direction;
			this.EffectAnimator.transform.localPosition -= direction;
		}
		this.previousStepPos = this.stepOver.localPosition;
	}

	/// <summary>
	/// DamageType.None spawns no corpse. Otherwise a pooled "Corpse" is configured from the
	/// character's current state; the method quits if that object has no CorpseBehaviour.
	/// </summary>
	public virtual void PlayDeath(CorpseType type, Transform attacker, Character character, DamageType deathType)
	{
		if (deathType == DamageType.None)
		{
			return;
		}
		CorpseBehaviour corpseBehaviour;
		if (!ComponentSingleton<GamePoolManager>.Instance.Spawn("Corpse", null, default(Vector3), default(Quaternion), true, true).GetComponent(out corpseBehaviour))
		{
			return;
		}
		// Width is twice the capsule's x size. A zero orientation falls back to forward.
		// Contamination deaths keep the live sorting layer, while other deaths use "Corpse".
		CorpseParameter corpseParameter = new CorpseParameter
		{
			Character = character,
			Width = this.Behaviour.Capsule.size.x * 2f,
			Position = base.transform.position,
			Direction = ((this.Behaviour.Mover.Orientation == Vector3.zero) ? Vector3.forward : this.Behaviour.Mover.Orientation),
			AnimationAsset = this.CurrentAnimationAsset,
			CharacterAsset = this.SharedAsset,
			Type = type,
			DeathType = deathType,
			IsFalling = !this.Behaviour.Mover.IsGrounded,
			SortingLayerName = ((deathType == DamageType.Contamination) ? this.Animator.Renderer.sortingLayerName : "Corpse"),
			SortingOrder = this.Animator.Renderer.sortingOrder,
			AnimationLibrary = character.AnimationController.DefaultAnimationLibrary,
			EffectLibrary = character.AnimationController.DefaultAnimationLibrary,
			Sounds = this.CurrentSoundAsset
		};
		HumanAsset humanAsset;
		switch (type)
		{
		// Rise data is copied only when the shared asset is a HumanAsset.
		case CorpseType.Human:
			HumanBehaviour humanBehaviour = this.Behaviour as HumanBehaviour;
			humanAsset = (this.SharedAsset as HumanAsset);
			if (humanAsset != null)
			{
				corpseParameter.RiseAsset = humanAsset.RiseAsset;
				corpseParameter.TimeToRise = humanAsset.TimeToRise;
				corpseParameter.RemoveCorpse = humanAsset.RemoveCorpse;
				corpseParameter.RiseDirection = humanBehaviour.transform.forward;
				corpseParameter.Rise = humanBehaviour.RiseOnDeath;
				if (corpseParameter.Rise)
				{
					// Each corpse that will rise is counted as an extra remaining zombie for the
					// end-game condition.
					ComponentSingleton<EndGameCondition>.Instance.ZombiesRemainingCondition.AddFake();
					if (attacker != null)
					{
						// The rise direction follows the attacker's forward when there is an
						// attacker, falling back to forward when that is zero; the flag on the
						// behaviour can then flip it.
						corpseParameter.RiseDirection = ((attacker.forward == Vector3.zero) ? Vector3.forward : attacker.forward);
					}
					if (humanBehaviour.InvertRiseDirection)
					{
						corpseParameter.RiseDirection = Vectors.Invert(corpseParameter.RiseDirection);
					}
				}
			}
			break;
		case CorpseType.Zombie:
			// A zombie corpse keeps the mutation transformation that was active at death.
			corpseParameter.CurrentMutation = this.Behaviour.Mutation.Transformation;
			break;
		}
		corpseBehaviour.SetCorpse(corpseParameter);
	}

	/// <summary>
	/// Restores fields from the snapshot made by Save.
	/// </summary>
	private void OnDespawned()
	{
		this.Reset<CharacterAnimationController<TBehaviour, TAsset>.ResetCharacterAnimationController, CharacterAnimationController<TBehaviour, TAsset>>(this);
	}

	public override BaseComponent.IResetComponent<BaseComponent> Save()
	{
		CharacterAnimationController<TBehaviour, TAsset>.ResetCharacterAnimationController resetCharacterAnimationController = new CharacterAnimationController<TBehaviour, TAsset>.ResetCharacterAnimationController();
		resetCharacterAnimationController.Save(this);
		return resetCharacterAnimationController;
	}

	/// <summary>
	/// Snapshots the stand variant index and the last step position on top of the base component
	/// state. Reset also hides the effect renderer.
	/// </summary>
	protected class ResetCharacterAnimationController : BaseComponent.ResetBaseComponent, BaseComponent.IResetComponent<CharacterAnimationController<TBehaviour, TAsset>>
	{
		public void Save(CharacterAnimationController<TBehaviour, TAsset> component)
		{
			base.Save(component);
			this.sharedAnimIndex = component.SharedAnimIndex;
			this.previousStep = component.previousStepPos;
		}

		public void Reset(CharacterAnimationController<TBehaviour, TAsset> component)
		{
			base.Reset(component);
			component.SharedAnimIndex = this.sharedAnimIndex;
			component.previousStepPos = this.previousStep;
			component.EffectAnimator.Renderer.enabled = false;
		}

		private int sharedAnimIndex;

		private Vector3 previousStep;
	}

	[SerializeField]
	private SpriteAnimator effectAnimator;

	/// <summary>
	/// Transform whose local position drives the stepping offset in UpdateStepPosition.
	/// </summary>
	[SerializeField]
	[FormerlySerializedAs("StepOver")]
	private Transform stepOver;

	[SerializeField]
	private Transform selection;

	[SerializeField]
	protected AssetComponent asset;

	/// <summary>
	/// Subclasses may replace this after Initialize; the climber switches it to the crawler set.
	/// </summary>
	public CharacterAnimationAsset CurrentAnimationAsset;

	public CharacterSoundAsset CurrentSoundAsset;

	private Vector3 defaultSelectionPos;

	protected tk2dSpriteAnimationClip Empty;

	protected tk2dSpriteAnimationClip Spawn;

	protected tk2dSpriteAnimationClip Stand;

	protected tk2dSpriteAnimationClip Walk;

	protected tk2dSpriteAnimationClip Run;

	protected tk2dSpriteAnimationClip Sprint;

	protected tk2dSpriteAnimationClip Stepover;

	protected tk2dSpriteAnimationClip StepoverSprint;

	protected tk2dSpriteAnimationClip FallAnimation;

	protected tk2dSpriteAnimationClip FallLandingHigh;

	protected tk2dSpriteAnimationClip FallLandingLow;

	protected tk2dSpriteAnimationClip FallLandingSprint;

	/// <summary>
	/// Index of the stand variant chosen in InitializeAnimations; saved and restored with the
	/// component.
	/// </summary>
	protected int SharedAnimIndex;

	/// <summary>
	/// stepOver's local position at the last update, used to work out each frame's change.
	/// </summary>
	private Vector3 previousStepPos;

	/// <summary>
	/// Local offset applied to both renderers whenever stepping is reset.
	/// </summary>
	private static readonly Vector3 DefaultRendererOffset = new Vector3(0f, -0.015f, 0f);
}
