/*
 * A pooled corpse plays a death clip chosen from the damage type and whether the character was
 * falling. It takes over the dead character's velocity, then either raises a new character from
 * its position or joins a capped queue of lying corpses. SetCorpse is the entry point after a pool
 * spawn: it plays the clip, then registers end events that start Rise, or starts AddAliveCorpse.
 * Animation trigger events named blood, burn, explode and despawn drive the effects. Static seed,
 * queue and spawn-block state are shared by every corpse and reset around scene loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;

public class CorpseBehaviour : BaseAnimationController
{
	/// <summary>
	/// Incremented on each RiseAfter call, so successive corpses draw different delays from
	/// TimeToRise; it returns to 0 on scene load.
	/// </summary>
	private static int riseSeed;

	/// <summary>
	/// Lying corpses in arrival order; AddAliveCorpse keeps at most 20 and dissolves the oldest
	/// first.
	/// </summary>
	private static readonly Queue<CorpseBehaviour> aliveCorpses;

	[SerializeField]
	private VisualEffect dissolveEffect;

	[SerializeField]
	private ShaderAnimator burnCorpse;

	[SerializeField]
	private ShaderAnimator dissolveCorpse;

	[SerializeField]
	private ShaderAnimator dissolveBlood;

	[SerializeField]
	private SpriteAnimator effectAnimator;

	[FormerlySerializedAs("Body")]
	[SerializeField]
	private Rigidbody2D body;

	[SerializeField]
	private BoxCollider2D boxCollider;

	[SerializeField]
	private Transform ragdoll;

	private Vector3 colliderOffset;

	private CorpseParameter parameters;

	private WaitUntil waitUntilIsGrounded;

	private string currentAnimation;

	private string fallAnimation;

	/// <summary>
	/// True from BeforeLoadScene until OnSceneLoaded, so Rise coroutines that finish during a load
	/// create no character.
	/// </summary>
	private static bool PreventSpawn;

	/// <summary>
	/// One-slot buffer shared by all instances; only the first contact of a collision is read.
	/// </summary>
	private static readonly ContactPoint2D[] Contacts;

	public SpriteAnimator EffectAnimator
	{
		get
		{
			return effectAnimator;
		}
	}

	public AnimationEventHandler EffectEventHandler { get; private set; }

	static CorpseBehaviour()
	{
		aliveCorpses = new Queue<CorpseBehaviour>();
		Contacts = new ContactPoint2D[1];
		SceneLoader.BeforeLoadScene += delegate
		{
			PreventSpawn = true;
		};
		SceneLoader.OnLoadScene += delegate
		{
			riseSeed = 0;
			aliveCorpses.Clear();
		};
		SceneLoader.OnSceneLoaded += delegate
		{
			PreventSpawn = false;
		};
	}

	protected override void OnAwake()
	{
		base.OnAwake();
		// Cached once so every Rise call reuses the same WaitUntil instead of allocating one.
		waitUntilIsGrounded = new WaitUntil(IsGrounded);
		EffectEventHandler = new AnimationEventHandler(EffectAnimator, delegate(tk2dSpriteAnimator spriteAnimator, tk2dSpriteAnimationClip clip, int frameNum)
		{
			EffectEventHandler.TriggerEventHandler(spriteAnimator, clip, frameNum);
		}, delegate(tk2dSpriteAnimator spriteAnimator, tk2dSpriteAnimationClip clip)
		{
			// The end handler clears the prevent-animation state on the effect animator before
			// forwarding, so later effect clips can play.
			CancelPreventOtherAnimation(EffectAnimator);
			EffectEventHandler.EndEventHandler(spriteAnimator, clip);
		});
		Initialize();
	}

	public void Dissolve()
	{
		// The z offset is +0.01 when the corpse faces Vector3.forward and -0.01 otherwise, so the
		// offset flips with facing.
		Vector3 position = ((!(base.transform.forward == Vector3.forward)) ? new Vector3(0f, 0f, -0.01f) : new Vector3(0f, 0f, 0.01f));
		Transform effect = ComponentSingleton<EffectManager>.Instance.PlayEffect(dissolveEffect);
		effect.Follow(base.transform);
		effect.localPosition = position;
		dissolveCorpse.Play(Animator);
		dissolveBlood.Play(EffectAnimator);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		EffectEventHandler.Activate();
	}

	public override void Initialize()
	{
		base.Initialize();
		EffectAnimator.SetDefaultEvents(EffectEventHandler);
		EventHandler.RegisterTriggerEvent("blood", delegate()
		{
			// Plays a clip named after the body clip, e.g. "death_shot" becomes
			// "death_shot_blood", on the effect animator.
			ForcePlay(Animator.CurrentClip.name + "_blood", EffectAnimator);
		});
		EventHandler.RegisterTriggerEvent("despawn", Despawn);
		EventHandler.RegisterTriggerEvent("explode", Explode);
		EventHandler.RegisterTriggerEvent("burn", Burn);
	}

	private void Burn()
	{
		burnCorpse.Play(Animator);
		ForcePlay(Animator.CurrentClip.name + "_flames", EffectAnimator);
		// Flames sort one below the body (SortingOrder - 1), whereas SetCorpse puts effects one
		// above it.
		EffectAnimator.Renderer.sortingLayerName = parameters.SortingLayerName;
		EffectAnimator.Renderer.sortingOrder = parameters.SortingOrder - 1;
	}

	private void Explode()
	{
		HumanAsset humanAsset = parameters.CharacterAsset as HumanAsset;
		if (humanAsset != null)
		{
			// The triggering event's integer selects which explosion asset to create; non-human
			// assets skip straight to Despawn.
			humanAsset.ExplosionAssets[EventHandler.EventInt].CreateGameObject(null, base.transform.position);
		}
		Despawn();
	}

	private void Despawn()
	{
		ComponentSingleton<GamePoolManager>.Instance.Despawn(base.transform);
	}

	public void KillCorpse(Parameters param)
	{
		// Replaces this corpse with a fresh pooled one carrying the same parameters and the new
		// death type. If the spawned object lacks the component, this corpse stays as it is.
		CorpseBehaviour corpse = ComponentSingleton<GamePoolManager>.Instance.Spawn("Corpse").GetComponent<CorpseBehaviour>();
		if (corpse == null)
		{
			return;
		}
		parameters.DeathType = param.GetValue<DamageType>("DamageType");
		corpse.SetCorpse(parameters);
		Despawn();
	}

	public void SetCorpse(CorpseParameter param)
	{
		parameters = param;
		// Clears leftover ragdoll and collider offsets from the previous pooled use.
		colliderOffset = (ragdoll.localPosition = Vector3.zero);
		base.transform.parent = null;
		base.transform.position = parameters.Position;
		base.transform.forward = parameters.Direction;
		boxCollider.size = new Vector2(parameters.Width, boxCollider.size.y);
		Animator.Renderer.sortingLayerName = parameters.SortingLayerName;
		Animator.Renderer.sortingOrder = parameters.SortingOrder;
		EffectAnimator.Renderer.sortingLayerName = parameters.SortingLayerName;
		EffectAnimator.Renderer.sortingOrder = parameters.SortingOrder + 1;
		EffectAnimator.Library = (Animator.Library = parameters.AnimationLibrary);
		Rigidbody2D characterBody = parameters.Character.Behaviour.Body;
		// The corpse keeps moving with the character's last linear and angular velocity.
		this.body.isKinematic = false;
		this.body.velocity = characterBody.velocity;
		this.body.angularVelocity = characterBody.angularVelocity;
		// Must run before the switch, since the end events are keyed on Animator.CurrentClip.name
		// set here.
		PlayAnimation();
		switch (parameters.Type)
		{
		case CorpseType.Human:
			// Contamination deaths rise as soon as the death clip ends; other deaths wait a random
			// delay.
			if (parameters.DeathType == DamageType.Contamination)
			{
				EventHandler.RegisterEndEvent(Animator.CurrentClip.name, RiseNow);
			}
			else
			{
				EventHandler.RegisterEndEvent(Animator.CurrentClip.name, RiseAfter);
			}
			// Zombies always start AddAliveCorpse, but that coroutine exits at once when Rise is
			// set.
			if (!parameters.Rise && parameters.RemoveCorpse)
			{
				StartCoroutine(AddAliveCorpse());
			}
			break;
		case CorpseType.Zombie:
			StartCoroutine(AddAliveCorpse());
			break;
		}
	}

	private void RiseNow()
	{
		// Coroutines cannot start on an inactive object, so a corpse despawned before its clip
		// ends does nothing.
		if (base.gameObject.activeInHierarchy)
		{
			StartCoroutine(Rise(0f));
		}
	}

	private void RiseAfter()
	{
		if (base.gameObject.activeInHierarchy)
		{
			StartCoroutine(Rise(parameters.TimeToRise.GetRandom(riseSeed++)));
		}
	}

	public void OnCollisionEnter2D(Collision2D collision)
	{
		if (!base.enabled)
		{
			return;
		}
		if (collision.GetContacts(Contacts) == 0)
		{
			return;
		}
		ContactPoint2D contact = Contacts[0];
		if (!contact.enabled)
		{
			return;
		}
		// Landing needs the fall clip still playing, downward relative motion, and a contact
		// normal within 60° of up (dot > 0.5).
		if (fallAnimation == currentAnimation && collision.relativeVelocity.y < 0f && Vector2.Dot(contact.normal, Vector2.up) > 0.5f)
		{
			PlayAnimSettings(parameters.AnimationAsset.AirDeathLandingAnimation);
		}
	}

	private IEnumerator AddAliveCorpse()
	{
		if (parameters.Rise)
		{
			yield break;
		}
		yield return Wait.ForFiveSeconds;
		// The 21st entry pushes the oldest corpse out, and that corpse dissolves.
		aliveCorpses.Enqueue(this);
		if (aliveCorpses.Count > 20)
		{
			aliveCorpses.Dequeue().Dissolve();
		}
	}

	public virtual void PlayAnimation()
	{
		DamageType deathType = parameters.DeathType;
		AnimationSettings animationSettings = parameters.AnimationAsset.DefaultDeathAnimation;
		// Picked even when unused; the landing checks match only when the played clip's name
		// equals this one.
		fallAnimation = parameters.AnimationAsset.AirDeathAnimation.GetRandom();
		// Priority order is air death (falling, allowed type, clips present), then the
		// per-damage-type entry, then the default.
		if (ShouldPlayAirDeath() && parameters.AnimationAsset.AirDeathAnimation.HasClips())
		{
			animationSettings = parameters.AnimationAsset.AirDeathAnimation;
		}
		else if (parameters.AnimationAsset.DeathAnimations.ContainsKey(deathType))
		{
			animationSettings = parameters.AnimationAsset.DeathAnimations[deathType];
		}
		PlayAnimSettings(animationSettings);
		if (deathType == DamageType.Sacrifice)
		{
			SetSpriteColor(Color.green, 1f);
		}
		if (parameters.Sounds.HitSounds.ContainsKey(deathType))
		{
			SoundManager.PlayOneShot(parameters.Sounds.HitSounds[deathType]);
		}
	}

	private void PlayAnimSettings(AnimationSettings anim)
	{
		if (anim.PlayAnimation)
		{
			if (anim.OverrideLibrary)
			{
				AnimationLibrary = anim.Library;
				EffectAnimator.Library = AnimationLibrary;
			}
			tk2dSpriteAnimationClip clip = GetRandomAnimationClip(anim.Clips);
			// Falls back to a default death clip when the chosen set yields none.
			if (clip == null)
			{
				clip = GetRandomAnimationClip(parameters.AnimationAsset.DefaultDeathAnimation);
			}
			currentAnimation = clip.name;
			ForcePlay(clip);
		}
	}

	private bool ShouldPlayAirDeath()
	{
		// Only falling deaths can use the air animation, and the eight types listed below never
		// do.
		if (parameters.IsFalling)
		{
			switch (parameters.DeathType)
			{
			case DamageType.Contamination:
			case DamageType.Electricity:
			case DamageType.Fall:
			case DamageType.Laser:
			case DamageType.Plasma:
			case DamageType.Ripped:
			case DamageType.Squashed:
			case DamageType.Sword:
				return false;
			default:
				return true;
			}
		}
		return false;
	}

	private bool IsGrounded()
	{
		// Counts as grounded only at exactly zero velocity, so a sliding corpse keeps Rise
		// waiting.
		return body.velocity == Vector2.zero;
	}

	private IEnumerator Rise(float delay)
	{
		if (!parameters.Rise)
		{
			yield break;
		}
		// Waits until the body stops, then adds the delay, so the delay counts from rest, not from
		// death.
		yield return waitUntilIsGrounded;
		yield return new WaitForSeconds(delay);
		if (!PreventSpawn)
		{
			CustomAssetObject riseAsset = parameters.RiseAsset;
			if ((bool)riseAsset)
			{
				GameObject risen = riseAsset.CreateGameObject(null);
				risen.transform.position = base.transform.position;
				risen.transform.forward = parameters.RiseDirection;
				Character character = risen.GetComponent<Character>();
				if ((bool)character)
				{
					// The third flag is "contaminated" for contamination or spit deaths and
					// "reborn" otherwise.
					character.OnSpawn(Parameters.Set("move_on_start", true, "orientation", risen.transform.forward, (!RiseContaminated()) ? "reborn" : "contaminated", true));
				}
				if (parameters.RemoveCorpse)
				{
					ComponentSingleton<GamePoolManager>.Instance.Despawn(base.gameObject.transform);
				}
			}
		}
	}

	private bool RiseContaminated()
	{
		return parameters.DeathType == DamageType.Contamination || parameters.DeathType == DamageType.Spit;
	}

	protected virtual void Update()
	{
		// Also ends the fall clip when the body comes fully to rest without a qualifying
		// collision.
		if (body.velocity == Vector2.zero && fallAnimation == currentAnimation)
		{
			PlayAnimSettings(parameters.AnimationAsset.AirDeathLandingAnimation);
		}
	}

	private void UpdateColliderOffset()
	{
		if (ragdoll.gameObject.activeSelf)
		{
			if (colliderOffset != ragdoll.localPosition)
			{
				// Example: the ragdoll at local (0.2,0,0) with offset zero moves the root 0.2
				// along its local x. Both animators shift back 0.2, so the sprites stay in place
				// on screen.
				Vector3 offsetChange = ragdoll.localPosition - colliderOffset;
				base.transform.position += base.transform.TransformDirection(offsetChange);
				Animator.transform.localPosition -= offsetChange;
				EffectAnimator.transform.localPosition -= offsetChange;
			}
			colliderOffset = ragdoll.localPosition;
			ragdoll.gameObject.SetActive(false);
		}
	}

	private void OnDespawned()
	{
		if (parameters.Rise)
		{
			// Removes one fake entry from the zombies-remaining condition for corpses that were
			// set to rise.
			ComponentSingleton<EndGameCondition>.Instance.ZombiesRemainingCondition.RemoveFake();
		}
		Reset<ResetCorpseBehaviour, CorpseBehaviour>(this);
	}

	public override IResetComponent<BaseComponent> Save()
	{
		ResetCorpseBehaviour resetCorpseBehaviour = new ResetCorpseBehaviour();
		resetCorpseBehaviour.Save(this);
		return resetCorpseBehaviour;
	}

	private class ResetCorpseBehaviour : ResetBaseComponent, IResetComponent<CorpseBehaviour>
	{
		private Color rendererColor;

		private Color effectRendererColor;

		public void Save(CorpseBehaviour component)
		{
			base.Save(component);
			rendererColor = component.Animator.Sprite.color;
			effectRendererColor = component.EffectAnimator.Sprite.color;
		}

		public void Reset(CorpseBehaviour component)
		{
			base.Reset(component);
			component.colliderOffset = Vector3.zero;
			component.Animator.Sprite.color = rendererColor;
			component.EffectAnimator.Sprite.color = effectRendererColor;
			// The effect sprite is hidden after reset until a new effect clip runs.
			component.EffectAnimator.Sprite.CachedRenderer.enabled = false;
		}
	}
}
