/*
 * Turns a character into a larger tank. CanUse first rejects the change if the enlarged body would
 * overlap indestructible tiles. StartMutation updates speeds at once, then runs a coroutine that
 * saves the current settings, freezes the character, and fires a breaker and a repulse trigger
 * around the future body. Only after those triggers have run does it apply the new size, climbing
 * probes, decor breaker, health, attack and movement values. CancelMutation restores speeds and
 * writes the saved values back through the nested Reseter, so Save must run before any value is
 * changed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public partial class TankMutation : CharacterMutation
{
	/// <summary>
	/// Multiplies the character's capsule height; 1 keeps the original height.
	/// </summary>
	[Group("Character Size")]
	public float HeightScale = 1f;

	/// <summary>
	/// Multiplies capsule width; the attribute lets data saved under the former field name still
	/// load into it.
	/// </summary>
	[Group("Character Size")]
	[FormerlySerializedAs("RadiusScale")]
	public float WidthScale = 1f;

	[Group("Attack")]
	public DamageType DamageType;

	[Group("Attack")]
	public float AttackRange = 1f;

	[Group("Attack")]
	public float DamageRange = 1f;

	[Group("Attack")]
	public float AttackFrequency = 1f;

	[Group("Attack")]
	public float Damage;

	[Group("Attack")]
	public bool HitMultipleTargets;

	/// <summary>
	/// The inspector limits it to 2–10; it is passed to the attacker together with
	/// HitMultipleTargets.
	/// </summary>
	[Group("Attack")]
	[Range(2f, 10f)]
	public int MaxTargets = 2;

	/// <summary>
	/// Shrinks the grow-check box height, the transform breaker height and the climber top probe
	/// width.
	/// </summary>
	[Group("Attack")]
	public float BreakerMargin = 0.1f;

	[Group("Attack")]
	public Transform DecorBreaker;

	/// <summary>
	/// Local position and size of the decor breaker box, which becomes the tank's attack trigger.
	/// </summary>
	[Group("Attack")]
	public Vector2 BreakerPosition;

	[Group("Attack")]
	public Vector2 BreakerSize;

	[Group("Health")]
	public float MaxHp = 100f;

	[Group("Movements")]
	public float DeathVelocityThreshold = 5f;

	[Group("Movements")]
	public float JumpDeathVelocityThreshold = 5f;

	[Group("Movements")]
	[Range(0.01f, 0.5f)]
	public float ColliderSkinWidth = 0.1f;

	[Group("Movements")]
	[Range(0f, 1f)]
	public float SlopeDetectionOffset = 0.35f;

	[Group("Movements")]
	[Range(0f, 1f)]
	public float StairDetectionHeightRatio;

	[Group("Movements")]
	public ShakeParams walkShaking;

	[Group("Movements")]
	public ShakeParams hitGroundShaking;

	[Group("Movements")]
	public ShakeParams hitWallShaking;

	[Group("Transformation")]
	public Transform BreakPrefab;

	[Group("Transformation")]
	public Transform RepulsePrefab;

	/// <summary>
	/// Tag masks handed to the repulse explosion to choose which objects take damage and which take
	/// force.
	/// </summary>
	[Group("Transformation")]
	[BitMask(typeof(Tag))]
	public Tag ApplyDamageOn;

	[Group("Transformation")]
	public float RepulseDamage;

	[Group("Transformation")]
	[BitMask(typeof(Tag))]
	public Tag ApplyForceOn;

	[Group("Transformation")]
	public float RepulseRadius;

	[Group("Transformation")]
	public float RepulseForce;

	[Group("Run")]
	[Tooltip("For the dash speed, just change tank sprint speed")]
	public float DashDuration = 3f;

	[Group("Run")]
	public Transform DashBreaker;

	[Group("Explode")]
	public ExplosionAsset Explosion;

	[Group("Scream")]
	public ExplosionAsset TankScream;

	[Group("Scream")]
	public Vector2 TankScreamSize;

	[Group("Jump")]
	public ExplosionAsset TankJumpExplosion;

	[Group("Jump")]
	public VisualEffect JumpHitGround;

	/// <summary>
	/// Holds a single snapshot, so a second Save before Reset overwrites the first.
	/// </summary>
	private readonly Reseter reseter = new Reseter();

	protected static readonly Collider2D[] ColliderCheck = new Collider2D[1];

	/// <summary>
	/// Static scratch list shared by all instances and cleared before each query, so CanUse does
	/// not allocate.
	/// </summary>
	protected static List<Tile> GrowCheckTiles = new List<Tile>();

	/// <summary>
	/// Predicts the tank's body from the scaled capsule and refuses the mutation if any tile inside
	/// it is flagged Indestructible.
	/// </summary>
	public override bool CanUse(CharacterBehaviour behaviour)
	{
		float height = behaviour.Capsule.size.y * HeightScale;
		float width = behaviour.Capsule.size.x * WidthScale;
		Bounds bounds = default(Bounds);
		// With a 1×2 capsule, scales 1.5 and 2, and margin 0.1, height is 4 and width 1.5; the box
		// is centred 2.5 above the feet and is 3×2.9, spanning y 1.05 to 3.95.
		bounds.center = behaviour.transform.position + new Vector3(0f, height / 2f + 0.5f);
		bounds.size = new Vector2(width * 2f, height - 1f - BreakerMargin);
		GrowCheckTiles.Clear();
		BoxDetection.GetTiles(bounds, GrowCheckTiles);
		for (int i = 0; i < GrowCheckTiles.Count; i++)
		{
			if (GrowCheckTiles[i].Data.GetUserFlag(Tile.UserFlag.Indestructible))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// UpdateSpeeds runs immediately, while size and stats are applied by the coroutine only after
	/// at least two end-of-frame waits.
	/// </summary>
	public override void StartMutation(Character character)
	{
		base.StartMutation(character);
		character.StartCoroutine(StartMutationDelayed(character));
		UpdateSpeeds(character, false);
	}

	private System.Collections.IEnumerator StartMutationDelayed(Character character)
	{
		// Saves originals before anything is changed, so CancelMutation has values to restore.
		TankBehaviour behaviour = ConfigureBehaviour(character.Behaviour);
		// Dimensions are read from the capsule before ConfigureSize resizes it.
		float height = behaviour.Capsule.size.y * HeightScale;
		float width = behaviour.Capsule.size.x * WidthScale;
		Trigger breaker = ConfigureTransformBreaker(behaviour, width, height);
		Trigger repulse = ConfigureTransformRepulse(behaviour);
		// The capsule is resized only after both triggers have fired.
		yield return behaviour.StartCoroutine(StartTriggers(behaviour, breaker, repulse));
		ConfigureSize(behaviour, width, height);
		ConfigureClimbing(behaviour, width);
		ConfigureDecorBreaker(behaviour);
		ConfigureHealth(behaviour);
		ConfigureAttacker(behaviour);
		ConfigureMover(behaviour);
	}

	/// <summary>
	/// Expects the character's behaviour to be a TankBehaviour; links it back to this mutation,
	/// then freezes it, disables senses and stops movement during the transformation.
	/// </summary>
	private TankBehaviour ConfigureBehaviour(CharacterBehaviour behaviour)
	{
		reseter.Save(behaviour);
		TankBehaviour tankBehaviour = behaviour as TankBehaviour;
		tankBehaviour.TankMutation = this;
		tankBehaviour.Freeze();
		tankBehaviour.EnableSenses(false);
		tankBehaviour.Mover.Stop();
		return tankBehaviour;
	}

	/// <summary>
	/// Puts the tank on the IgnoreCharacters layer, waits one end of frame, fires each trigger
	/// once, waits another end of frame, and then puts back the saved layer.
	/// </summary>
	private System.Collections.IEnumerator StartTriggers(TankBehaviour tankBehaviour, params Trigger[] triggers)
	{
		int layer = tankBehaviour.gameObject.layer;
		tankBehaviour.gameObject.layer = Layer.IgnoreCharacters.ToLayer();
		yield return Wait.ForEndOfFrame;
		foreach (Trigger trigger in triggers)
		{
			trigger.StartManualTrigger();
		}
		yield return Wait.ForEndOfFrame;
		tankBehaviour.gameObject.layer = layer;
	}

	/// <summary>
	/// Adds the NoForce tag, which Reset removes, and applies slope, skin-width and fall-damage
	/// settings.
	/// </summary>
	private void ConfigureMover(TankBehaviour tankBehaviour)
	{
		tankBehaviour.gameObject.AddTags(Tag.NoForce);
		tankBehaviour.Mover.SlopeDetectOffset = SlopeDetectionOffset;
		tankBehaviour.Mover.SkinWidth = ColliderSkinWidth;
		tankBehaviour.FallDamage.DeathVelocityThreshold = DeathVelocityThreshold;
		tankBehaviour.FallDamage.JumpDeathVelocityThreshold = JumpDeathVelocityThreshold;
	}

	private void ConfigureAttacker(TankBehaviour tankBehaviour)
	{
		tankBehaviour.Attacker.HitMultipleTargets = HitMultipleTargets;
		tankBehaviour.Attacker.MaxTargets = MaxTargets;
		tankBehaviour.Attacker.DamageType = DamageType;
		tankBehaviour.Attacker.AttackRange = AttackRange;
		tankBehaviour.Attacker.DamageRange = DamageRange;
		tankBehaviour.Attacker.AttackFrequency = AttackFrequency;
		tankBehaviour.Attacker.Damage = Damage;
	}

	/// <summary>
	/// Current HP is set to the new maximum, so the tank starts at full health.
	/// </summary>
	private void ConfigureHealth(TankBehaviour tankBehaviour)
	{
		tankBehaviour.Health.MaxHp = MaxHp;
		tankBehaviour.Health.Hp = MaxHp;
	}

	/// <summary>
	/// Spawns the breaker under the tank to place it, sizes its box to the tank's width and to its
	/// height minus BreakerMargin, and centres it 0.1 above half height (height 4 and margin 0.1
	/// give centre 2.1 and size 1.5×3.9). It then detaches the breaker, which keeps its world
	/// position.
	/// </summary>
	private Trigger ConfigureTransformBreaker(TankBehaviour tankBehaviour, float tankWidth, float tankHeight)
	{
		Trigger breaker = ComponentSingleton<GamePoolManager>.Instance.Spawn(BreakPrefab, tankBehaviour.transform).GetComponent<Trigger>();
		BoxDetection boxDetection = breaker.Detection as BoxDetection;
		boxDetection.transform.localPosition = new Vector3(0f, tankHeight / 2f + 0.1f);
		boxDetection.Size = new Vector2(tankWidth, tankHeight - BreakerMargin);
		breaker.transform.parent = null;
		return breaker;
	}

	private Trigger ConfigureTransformRepulse(TankBehaviour tankBehaviour)
	{
		// Assumes the first effect is an ExplosionEffect; sets its radius, force and the tag masks
		// that choose who is damaged or pushed, then detaches it like the breaker.
		Trigger repulse = ComponentSingleton<GamePoolManager>.Instance.Spawn(RepulsePrefab, tankBehaviour.transform).GetComponent<Trigger>();
		(repulse.Detection as SphereDetection).Radius = RepulseRadius;
		ExplosionEffect explosion = repulse.Effects[0] as ExplosionEffect;
		explosion.Force = RepulseForce;
		explosion.ApplyDamageOn = ApplyDamageOn;
		explosion.ApplyForceOn = ApplyForceOn;
		repulse.transform.parent = null;
		return repulse;
	}

	private void ConfigureSize(TankBehaviour tankBehaviour, float tankWidth, float tankHeight)
	{
		tankBehaviour.Capsule.SetSize(tankWidth, tankHeight);
	}

	/// <summary>
	/// Disables climbing but keeps stepping over, then resizes and repositions the top, head, hip
	/// and foot probes for the new width.
	/// </summary>
	private void ConfigureClimbing(TankBehaviour tankBehaviour, float tankWidth)
	{
		tankBehaviour.Climber.CanClimb = false;
		tankBehaviour.Climber.CanStepOver = true;
		BoxDetection topDetection = tankBehaviour.Climber.TopTrigger.Detection as BoxDetection;
		BoxDetection headDetection = tankBehaviour.Climber.HeadTrigger.Detection as BoxDetection;
		BoxDetection hipDetection = tankBehaviour.Climber.HipTrigger.Detection as BoxDetection;
		BoxDetection footDetection = tankBehaviour.Climber.FootTrigger.Detection as BoxDetection;
		topDetection.Size = new Vector2(tankWidth - BreakerMargin, 0.6f);
		topDetection.Origin.MoveLocalY(1f);
		float halfWidth = tankWidth * 0.5f;
		// Halves the head probe width; with tank width 1.5 and an original head width of 1, it
		// becomes 0.5 wide at x = 0.75 + 0.25 = 1.0, y = 2.5.
		headDetection.Size = new Vector2(headDetection.Size.x / 2f, 0.6f);
		headDetection.Origin.localPosition = new Vector2(halfWidth + headDetection.Size.x / 2f, 2.5f);
		hipDetection.Size = new Vector2(hipDetection.Size.x, 1.2f);
		hipDetection.Origin.localPosition = new Vector2(halfWidth + hipDetection.Size.x / 2f, 1f);
		// Uses the already halved head width, so the foot probe's x matches the head probe's
		// centre.
		footDetection.Origin.SetLocalX(halfWidth + headDetection.Size.x / 2f);
	}

	/// <summary>
	/// The decor breaker stays parented to the tank and replaces its AttackTrigger; Reset does not
	/// touch either.
	/// </summary>
	private void ConfigureDecorBreaker(TankBehaviour tankBehaviour)
	{
		Trigger decorBreaker = ComponentSingleton<GamePoolManager>.Instance.Spawn(DecorBreaker, tankBehaviour.transform).GetComponent<Trigger>();
		BoxDetection boxDetection = decorBreaker.Detection as BoxDetection;
		boxDetection.Size = BreakerSize;
		boxDetection.transform.localPosition = BreakerPosition;
		tankBehaviour.AttackTrigger = decorBreaker;
	}

	/// <summary>
	/// Size and offset come from the caller; the prefab needs a BoxDetection on its root, and the
	/// object stays parented to the tank and is returned.
	/// </summary>
	public GameObject SpawnDashBreaker(TankBehaviour tankBehaviour, Vector2 size, Vector2 offset)
	{
		GameObject dashBreaker = ComponentSingleton<GamePoolManager>.Instance.Spawn(DashBreaker, tankBehaviour.transform).gameObject;
		dashBreaker.GetComponent<BoxDetection>().transform.localPosition = offset;
		dashBreaker.GetComponent<BoxDetection>().Size = size;
		return dashBreaker;
	}

	/// <summary>
	/// Restores speeds, then the values captured by Reseter.Save.
	/// </summary>
	public override void CancelMutation(Character character)
	{
		base.CancelMutation(character);
		UpdateSpeeds(character, true);
		reseter.Reset(character.Behaviour);
	}
}
