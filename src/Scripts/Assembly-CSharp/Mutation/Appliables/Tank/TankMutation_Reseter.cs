/*
 * Snapshot of the tank settings that TankMutation changes. Save copies capsule size, climber flags
 * and probe boxes, health, attacker, mover and fall-damage values from a TankBehaviour, and Reset
 * writes the same values back. Any new value that the mutation changes needs a field here, a line
 * in Save and a line in Reset to be undone on cancel.
 */
using UnityEngine;

public partial class TankMutation
{
	/// <summary>
	/// Private to TankMutation; each mutation keeps one instance.
	/// </summary>
	private class Reseter : IMutationReset
	{
		/// <summary>
		/// Restored through SetSize in width, height order.
		/// </summary>
		private float tankColliderHeight;

		private float tankColliderWidth;

		private bool canClimb;

		private bool canStepOver;

		private float maxHp;

		private float hp;

		private DamageType damageType;

		private float attackRange;

		private float damageRange;

		private float attackFrequency;

		private float damage;

		private bool hitMultiple;

		private int maxTargets;

		/// <summary>
		/// Probe sizes; the foot probe's size is never changed, so only its position is stored.
		/// </summary>
		private Vector2 topSize;

		private Vector2 headSize;

		private Vector2 hipSize;

		private Vector3 topPos;

		private Vector3 headPos;

		private Vector3 hipPos;

		private Vector3 footPos;

		private float slopeDetectOffset;

		private float skinWidth;

		private float deathVelocityThreshold;

		private float jumpVelocityThreshold;

		/// <summary>
		/// Must run before any configure step; reads the four climber probes as BoxDetection and
		/// stores their sizes and local origin positions.
		/// </summary>
		public void Save(CharacterBehaviour behaviour)
		{
			TankBehaviour tankBehaviour = behaviour as TankBehaviour;
			BoxDetection boxDetection = tankBehaviour.Climber.TopTrigger.Detection as BoxDetection;
			BoxDetection boxDetection2 = tankBehaviour.Climber.HeadTrigger.Detection as BoxDetection;
			BoxDetection boxDetection3 = tankBehaviour.Climber.HipTrigger.Detection as BoxDetection;
			BoxDetection boxDetection4 = tankBehaviour.Climber.FootTrigger.Detection as BoxDetection;
			tankColliderHeight = tankBehaviour.Capsule.size.y;
			tankColliderWidth = tankBehaviour.Capsule.size.x;
			canClimb = tankBehaviour.Climber.CanClimb;
			canStepOver = tankBehaviour.Climber.CanStepOver;
			topSize = boxDetection.Size;
			topPos = boxDetection.Origin.localPosition;
			maxHp = tankBehaviour.Health.MaxHp;
			hp = tankBehaviour.Health.Hp;
			headSize = boxDetection2.Size;
			headPos = boxDetection2.Origin.localPosition;
			hipSize = boxDetection3.Size;
			hipPos = boxDetection3.Origin.localPosition;
			footPos = boxDetection4.Origin.localPosition;
			hitMultiple = tankBehaviour.Attacker.HitMultipleTargets;
			maxTargets = tankBehaviour.Attacker.MaxTargets;
			damageType = tankBehaviour.Attacker.DamageType;
			attackRange = tankBehaviour.Attacker.AttackRange;
			damageRange = tankBehaviour.Attacker.DamageRange;
			attackFrequency = tankBehaviour.Attacker.AttackFrequency;
			damage = tankBehaviour.Attacker.Damage;
			slopeDetectOffset = tankBehaviour.Mover.SlopeDetectOffset;
			skinWidth = tankBehaviour.Mover.SkinWidth;
			deathVelocityThreshold = tankBehaviour.FallDamage.DeathVelocityThreshold;
			jumpVelocityThreshold = tankBehaviour.FallDamage.JumpDeathVelocityThreshold;
		}

		public void Reset(CharacterBehaviour behaviour)
		{
			TankBehaviour tankBehaviour = behaviour as TankBehaviour;
			BoxDetection boxDetection = tankBehaviour.Climber.TopTrigger.Detection as BoxDetection;
			BoxDetection boxDetection2 = tankBehaviour.Climber.HeadTrigger.Detection as BoxDetection;
			BoxDetection boxDetection3 = tankBehaviour.Climber.HipTrigger.Detection as BoxDetection;
			BoxDetection boxDetection4 = tankBehaviour.Climber.FootTrigger.Detection as BoxDetection;
			tankBehaviour.Health.MaxHp = maxHp;
			tankBehaviour.Health.Hp = hp;
			// Called after max HP and HP have been written back, so it acts on the restored
			// values.
			tankBehaviour.Health.RestoreHp();
			tankBehaviour.Capsule.SetSize(tankColliderWidth, tankColliderHeight);
			tankBehaviour.Climber.CanClimb = canClimb;
			tankBehaviour.Climber.CanStepOver = canStepOver;
			boxDetection.Size = topSize;
			boxDetection.Origin.localPosition = topPos;
			boxDetection2.Size = headSize;
			boxDetection2.Origin.localPosition = headPos;
			boxDetection3.Size = hipSize;
			boxDetection3.Origin.localPosition = hipPos;
			boxDetection4.Origin.localPosition = footPos;
			tankBehaviour.Attacker.HitMultipleTargets = hitMultiple;
			tankBehaviour.Attacker.MaxTargets = maxTargets;
			tankBehaviour.Attacker.DamageType = damageType;
			tankBehaviour.Attacker.AttackRange = attackRange;
			tankBehaviour.Attacker.DamageRange = damageRange;
			tankBehaviour.Attacker.AttackFrequency = attackFrequency;
			tankBehaviour.Attacker.Damage = damage;
			// The NoForce tag is removed rather than restored, so it is cleared even if the
			// character carried it before the mutation.
			tankBehaviour.gameObject.RemoveTags(Tag.NoForce);
			tankBehaviour.Mover.SlopeDetectOffset = slopeDetectOffset;
			tankBehaviour.Mover.SkinWidth = skinWidth;
			tankBehaviour.FallDamage.DeathVelocityThreshold = deathVelocityThreshold;
			tankBehaviour.FallDamage.JumpDeathVelocityThreshold = jumpVelocityThreshold;
		}
	}
}
