/*
 * Deals fixed dash damage to a hit object's Health and counts the kills it causes since spawn,
 * unlocking an achievement at seven.
 */
using UnityEngine;

public class TankDash : BaseComponent
{
	[SerializeField]
	private float damage;

	private int dashKill;

	public void ApplyDamages(GameObject target)
	{
		Health health;
		if (target.GetComponentInChildren(out health))
		{
			health.ReceiveDamage(damage, transform, DamageType.TankDash);
			if (health.IsDead)
			{
				AddDashKill();
			}
		}
	}

	public void AddDashKill()
	{
		dashKill++;
		// Because the check is >=, every kill after the seventh calls UnlockAchievement again.
		if (dashKill >= 7)
		{
			ComponentSingleton<AchievementManager>.Instance.UnlockAchievement(AchievementType.TankDash);
		}
	}

	private void OnSpawned()
	{
		dashKill = 0;
	}
}
