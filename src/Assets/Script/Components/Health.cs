/*
 * Tracks hit points against a maximum and turns damage or kills into change and death
 * notifications. ReceiveDamage scales damage by the per-type multiplier, builds a Parameters set,
 * lets ValidateDamage veto it, then lowers Hp with a floor of zero; OnHealthChanged fires before
 * OnDamage or OnDie. SetHp, RestoreHp and Kill also report through OnHealthChanged, and once Hp is
 * zero, ReceiveDamage and Kill do nothing.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[DisallowMultipleComponent]
public class Health : BaseComponent
{
	public float Hp = 100f;
	public float MaxHp = 100f;
	public bool Invincible;
	public DamageMultiplierDictionary DamageMultipliers;

	public Func<Parameters, bool> ValidateDamage;

	public event Action<float, float, DamageType> OnHealthChanged;

	public ParametersEvent OnDamage = new ParametersEvent();

	public ParametersEvent OnDie = new ParametersEvent();

	public bool IsDead
	{
		get { return Hp <= 0f; }
	}

	public void SetInvincible(bool state)
	{
		Invincible = state;
	}

	public void SetHp(float hp, float maxHp)
	{
		float previousHp = Hp;
		MaxHp = maxHp;
		// Hp is capped at the new maximum but not floored; SetHp(150, 100) gives Hp 100.
		Hp = Mathf.Min(hp, maxHp);
		RaiseHealthChanged(previousHp, DamageType.None);
	}

	public void RestoreHp()
	{
		float previousHp = Hp;
		Hp = MaxHp;
		RaiseHealthChanged(previousHp, DamageType.None);
	}

	public void ReceiveDamage(float damage, Transform attacker, DamageType damageType, Parameters parameters = null)
	{
		if (IsDead || Invincible)
		{
			return;
		}

		float multiplier;
		// Example: 20 damage with a 0.5 multiplier for its type becomes 10; a type missing from
		// the dictionary keeps full damage.
		if (DamageMultipliers != null && DamageMultipliers.TryGetValue(damageType, out multiplier))
		{
			damage *= multiplier;
		}

		Parameters damageParameters = CreateParameters(damage, attacker, damageType, parameters);
		if (ValidateDamage != null && !ValidateDamage(damageParameters))
		{
			return;
		}

		// This comes after validation, so ValidateDamage also sees zero or negative damage; such
		// damage then changes nothing.
		if (damage <= 0f)
		{
			return;
		}

		float previousHp = Hp;
		// Hp 30 hit for 50 becomes 0, not -20, which makes IsDead true.
		Hp = Mathf.Max(0f, Hp - damage);

		if (IsDead)
		{
			RaiseHealthChanged(previousHp, damageType);
			OnDie.Invoke(damageParameters);
		}
		else
		{
			RaiseHealthChanged(previousHp, damageType);
			OnDamage.Invoke(damageParameters);
		}
	}

	public void Kill()
	{
		Kill(null, DamageType.None, true, null);
	}

	public void Kill(Transform attacker, DamageType damageType, bool ignoreInvincibility = false, Parameters parameters = null)
	{
		if (IsDead || (Invincible && !ignoreInvincibility))
		{
			return;
		}

		float previousHp = Hp;
		// The damage reported for a kill is the Hp left just before it.
		Parameters damageParameters = CreateParameters(previousHp, attacker, damageType, parameters);
		Hp = 0f;
		RaiseHealthChanged(previousHp, damageType);
		OnDie.Invoke(damageParameters);
	}

	private static Parameters CreateParameters(float damage, Transform attacker, DamageType damageType, Parameters parameters)
	{
		// Writes the three DamageParameter keys into the caller's set when one is given, otherwise
		// into a new one.
		return (parameters ?? new Parameters()).Update(
			DamageParameter.Damage, damage,
			DamageParameter.Attacker, attacker,
			DamageParameter.DamageType, damageType);
	}

	private void RaiseHealthChanged(float previousHp, DamageType damageType)
	{
		if (OnHealthChanged != null)
		{
			OnHealthChanged(previousHp, Hp, damageType);
		}
	}

	[Serializable]
	public class ParametersEvent : UnityEvent<Parameters> { }
}
