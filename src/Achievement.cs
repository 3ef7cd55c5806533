/*
 * Caches one Achievement per AchievementType and reads its unlocked flag from Steam the first time
 * it is requested, and again when a refresh is asked for. Unlock hands the object to
 * AchievementManager, which marks it and queues a store.
 */
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

public class Achievement
{
	static readonly Dictionary<AchievementType, Achievement> Achievements = new Dictionary<AchievementType, Achievement>(AchievementTypeComparer.Instance);

	public string Id { get; private set; }
	public bool Achieved;

	public void Unlock()
	{
		AchievementManager.Instance.UnlockAchievement(this);
	}

	/// <summary>
	/// A new entry is always read from Steam once. An existing entry is re-read only when
	/// updateStats is true; otherwise its cached Achieved flag is returned.
	/// </summary>
	public static Achievement GetAchievement(AchievementType id, bool updateStats = false)
	{
		if (!Achievements.ContainsKey(id))
		{
			Achievement newAchievement = new Achievement();
			newAchievement.Id = id.ToString();
			UpdateAchievement(ref newAchievement);
			Achievements.Add(id, newAchievement);
			return newAchievement;
		}

		Achievement achievementToRetrieve = Achievements[id];

		if (updateStats) UpdateAchievement(ref achievementToRetrieve);

		return achievementToRetrieve;
	}

	static void UpdateAchievement(ref Achievement achievement)
	{
		// A false return is only logged, and the caller still caches and returns the entry.
		if (!SteamUserStats.GetAchievement(achievement.Id, out achievement.Achieved))
		{
			Debug.LogWarningFormat("SteamUserStats.GetAchievement failed for AchievementType {0}.\n" +
				"Is it registered in the Steam Partner site?",
				achievement.Id);
		}
	}
}

public class AchievementTypeComparer : IEqualityComparer<AchievementType>
{
	static AchievementTypeComparer instance;
	public static AchievementTypeComparer Instance
	{
		get
		{
			return instance ?? (instance = new AchievementTypeComparer());
		}
	}

	public bool Equals(AchievementType x, AchievementType y)
	{
		return x == y;
	}
	public int GetHashCode(AchievementType type)
	{
		return (int)type;
	}
}
