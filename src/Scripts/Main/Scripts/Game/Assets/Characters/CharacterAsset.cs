/*
 * Serializable character definition whose values are copied onto a Character's runtime components
 * when LoadFromAsset runs on its GameObject. Each protected virtual Set step writes one group of
 * fields into the matching component, reached through character.Behaviour or the animation
 * controller, and subclasses may override the steps one at a time. After all groups are written,
 * the mutation behaviours and mutation animation controllers are initialized, so they start from
 * the values already applied.
 */
using System;
using UnityEngine;

[Serializable]
public class CharacterAsset : CustomAssetObject
{
	[Group("Behaviour")]
	public CharacterType CharacterType;
	[Group("Behaviour")]
	public float Height = 1.95f;
	[Group("Health")]
	public float Hp = 100f;
	[Group("Health")]
	public bool Invincible;
	[Group("Health")]
	public DamageMultiplierDictionary DamageMultipliers;
	[Group("Movements")]
	public bool MoveOnStart;
	[Direction(DirectionAxis.Z, false)]
	[Group("Movements")]
	public Vector3 Orientation = Vector3.forward;
	[Range(0f, 20f)]
	[Group("Movements")]
	public float WalkSpeed = 1f;
	[Range(0f, 20f)]
	[Group("Movements")]
	public float RunSpeed = 2f;
	[Group("Movements")]
	public bool CanClimb;
	[Group("Movements")]
	public bool CanStepOver = true;
	/// <summary>
	/// Both death thresholds go to the behaviour's FallDamage component in SetBehaviour.
	/// </summary>
	[Group("Movements")]
	public float DeathVelocityThreshold = 8f;
	[Group("Movements")]
	public float JumpDeathVelocityThreshold = 8f;
	[Range(0.0125f, 0.5f)]
	[Group("Movements")]
	public float ColliderSkinWidth = 0.05f;
	[Range(0f, 1f)]
	[Group("Movements")]
	public float SlopeDetectionOffset = 0.1f;
	[Range(0f, 1f)]
	[Group("Movements")]
	public float StairDetectionHeightRatio = 0.05f;
	[Group("Vision")]
	[Direction(DirectionAxis.X, false)]
	public Vector3 GeneralDirection = new Vector3(1f, 0f, 0f);
	[Range(0f, 180f)]
	[Group("Vision")]
	public float FieldOfView = 70f;
	[Group("Vision")]
	[Range(-90f, 90f)]
	public float DeviationAngle;
	[Group("Vision")]
	public float Distance = 10f;
	[Min(3f)]
	[Group("Vision")]
	public int RayCount = 5;
	[Group("Attack")]
	public DamageType DamageType;
	[Group("Attack")]
	public Tag EnemyTag;
	[Group("Attack")]
	public bool HitMultipleTargets;
	[Range(0f, 1f)]
	[Group("Attack")]
	public float NextTargetsDamageMultiplier = 1f;
	[Range(2f, 10f)]
	[Group("Attack")]
	public int MaxTargets = 2;
	[Group("Attack")]
	public float Damage;
	[Group("Attack")]
	public float AimRange = 1f;
	[Group("Attack")]
	public float AttackRange = 5f;
	[Group("Attack")]
	public float DamageRange = 6f;
	[Group("Attack")]
	public float MovingAttackRange = 5f;
	[Min(0.001f)]
	[Group("Attack")]
	public float AttackFrequency = 1f;
	[Group("Attack")]
	public AnimationCurve DamageFalloff;
	/// <summary>
	/// The selector attribute is given the name of the hidden SpriteIndex field, and SetRenderer
	/// uses the collection and that index together to choose the sprite.
	/// </summary>
	[SpriteSelector("SpriteIndex")]
	[Group("Renderer")]
	public tk2dSpriteCollectionData SpriteCollection;
	[HideInInspector]
	[Group("Renderer")]
	public int SpriteIndex;
	[Group("Animations")]
	public tk2dSpriteAnimation AnimationLibrary;
	[Group("Animations")]
	public CharacterAnimationAsset Animations;
	[Group("Sounds")]
	public CharacterSoundAsset Sounds;

	/// <summary>
	/// Needs a Character component on the given GameObject. The base load runs first, then each
	/// group in a fixed order, and the mutation components are initialized last so they see the
	/// enemy tag written by SetBehaviour.
	/// </summary>
	public override void LoadFromAsset(GameObject gameObject)
	{
		base.LoadFromAsset(gameObject);
		Character character = gameObject.GetComponent<Character>();
		SetBehaviour(character);
		SetHealth(character);
		SetMovements(character);
		SetVision(character);
		SetAttack(character);
		SetRenderer(character);
		foreach (CharacterBehaviour mutationBehaviour in character.MutationBehaviours)
		{
			mutationBehaviour.Initialize();
		}
		foreach (BaseAnimationController mutationAnimationController in character.MutationAnimationControllers)
		{
			mutationAnimationController.Initialize();
		}
	}

	/// <summary>
	/// Every mutation behaviour gets the same enemy tag as the main behaviour, and the state is
	/// reset to Idle on each load.
	/// </summary>
	protected virtual void SetBehaviour(Character character)
	{
		CharacterBehaviour behaviour = character.Behaviour;
		CapsuleCollider2D capsule = behaviour.Capsule;
		FallDamage fallDamage = behaviour.FallDamage;
		character.CharacterType = CharacterType;
		character.Behaviour.EnemyTag = EnemyTag;
		for (int i = 0; i < character.MutationBehaviours.Length; i++)
		{
			character.MutationBehaviours[i].EnemyTag = EnemyTag;
		}
		capsule.SetHeight(Height);
		behaviour.State = BehaviourState.Idle;
		fallDamage.DeathVelocityThreshold = DeathVelocityThreshold;
		fallDamage.JumpDeathVelocityThreshold = JumpDeathVelocityThreshold;
	}

	protected virtual void SetHealth(Character character)
	{
		Health health = character.Behaviour.Health;
		// Max and current hit points both take Hp, so a loaded character starts at full health;
		// for example, Hp 100 gives 100 of 100.
		health.MaxHp = health.Hp = Hp;
		health.Invincible = Invincible;
		health.DamageMultipliers = DamageMultipliers;
	}

	protected virtual void SetMovements(Character character)
	{
		CharacterBehaviour behaviour = character.Behaviour;
		Moveable mover = behaviour.Mover;
		Climber climber = behaviour.Climber;
		mover.MoveOnStart = MoveOnStart;
		mover.SlopeDetectOffset = SlopeDetectionOffset;
		mover.SkinWidth = ColliderSkinWidth;
		// The third speed is derived as one unit above RunSpeed, so the defaults of walk 1 and run
		// 2 give 3. InitializeDefaultSpeed runs after the mover's speeds are set.
		mover.InitSpeeds(WalkSpeed, RunSpeed, RunSpeed + 1f);
		mover.Orientation = Orientation;
		climber.CanClimb = CanClimb;
		climber.CanStepOver = CanStepOver;
		behaviour.InitializeDefaultSpeed();
	}

	protected virtual void SetVision(Character character)
	{
		RayConeDetection rayConeDetection = character.Behaviour.Vision.Detection as RayConeDetection;
		rayConeDetection.GeneralDirection = GeneralDirection;
		rayConeDetection.DeviationAngle = DeviationAngle;
		rayConeDetection.Angle = FieldOfView;
		rayConeDetection.Distance = Distance;
		rayConeDetection.RayCount = RayCount;
	}

	protected virtual void SetAttack(Character character)
	{
		Attacker attacker = character.Behaviour.Attacker;
		// An empty falloff curve gets one key of value 1 at time 0, which means full damage. The
		// key is added to this asset's own AnimationCurve object, and that same object is handed
		// to the attacker, so later loads see length 1 and skip this step.
		if (DamageFalloff.length == 0)
		{
			DamageFalloff.AddKey(0f, 1f);
		}
		attacker.Damage = Damage;
		attacker.HitMultipleTargets = HitMultipleTargets;
		attacker.NextTargetsDamageMultiplier = NextTargetsDamageMultiplier;
		attacker.MaxTargets = MaxTargets;
		attacker.AttackRange = AttackRange;
		attacker.DamageRange = DamageRange;
		attacker.MovingAttackRange = MovingAttackRange;
		attacker.AimRange = AimRange;
		attacker.DamageType = DamageType;
		attacker.DamageFalloff = DamageFalloff;
		attacker.AttackFrequency = AttackFrequency;
	}

	protected virtual void SetRenderer(Character character)
	{
		// The Animations asset is not applied here; only the sprite and the default library are
		// set.
		BaseAnimationController animationController = character.AnimationController;
		animationController.Animator.Sprite.SetSprite(SpriteCollection, SpriteIndex);
		animationController.DefaultAnimationLibrary = AnimationLibrary;
	}
}
