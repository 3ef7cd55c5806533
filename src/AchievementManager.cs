/*
 * Polls Steam once per real-time second. It requests the user's stats until the request is
 * accepted, and once stats have arrived it writes any pending changes. Unlocks only mark the
 * achievement and set a flag, so their writes reach Steam on a later tick once stats are valid. A
 * stats callback for this app refreshes every achievement type and loads AchievementStats, and a
 * store rejected for invalid values triggers the same reload.
 */
using Steamworks;
using UnityEngine;

public class AchievementManager : ComponentSingleton<AchievementManager>
{
	ulong gameId;
	AchievementType[] achievementTypes;
	bool isStatsRequested;
	bool storeStats;
	bool isStatsValid;

	protected Callback<UserStatsReceived_t> UserStatsReceived;
	protected Callback<UserStatsStored_t> UserStatsStored;
	protected Callback<UserAchievementStored_t> UserAchievementStored;

	Timer updateTimer;

	/// <summary>
	/// Without Steam this returns before registering callbacks or starting the timer; Update and
	/// the unlock methods return early in that case.
	/// </summary>
	protected override void OnCreate()
	{
		if (!SteamManager.Initialized)
			return;

		gameId = (ulong)new CGameID(SteamUtils.GetAppID());
	
		UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
		UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
		UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);

		DontDestroyOnLoad();
		// The looping timer runs on unscaled time, so the 1-second polling rate does not change
		// with Time.timeScale.
		updateTimer = new Timer { Duration = 1, Loop = true, Unscaled = true };
		updateTimer.Start();
	}

	void Update()
	{
		if (!enabled)
			return;

		if (!SteamManager.Initialized)
			return;

		if (updateTimer.IsComplete())
		{
			if (!isStatsRequested)
			{
				if (!SteamManager.Initialized)
				{
					isStatsRequested = true;
					return;
				}
				// Retried each tick until RequestCurrentStats returns true; stores wait until
				// OnUserStatsReceived sets isStatsValid.
				isStatsRequested = SteamUserStats.RequestCurrentStats();
			}

			if (!isStatsValid)
				return;

			if (storeStats)
			{
				AchievementStats.Save(); // Save new stat values.
				// If StoreStats returns false, storeStats stays set and the store is retried on
				// the next tick.
				storeStats = !SteamUserStats.StoreStats();
			}
		}
	}

	public void UnlockAchievement(Achievement achievement)
	{
		if (!enabled)
			return;

		if (!SteamManager.Initialized)
			return;

		// An achievement already marked Achieved is not sent again and does not request a store.
		if (!achievement.Achieved)
		{
			achievement.Achieved = true;
			SteamUserStats.SetAchievement(achievement.Id);
			RequestStoring();
		}
	}

	public void UnlockAchievement(AchievementType achievementType)
	{
		if (!enabled)
			return;

		if (!SteamManager.Initialized)
			return;

		Achievement achievement = Achievement.GetAchievement(achievementType, true);
		UnlockAchievement(achievement);
	}

	public bool IsAchievementLocked(AchievementType achievementType)
	{
		if (!enabled)
			return true;
		// Uses the cached flag without re-reading Steam; a type never fetched before is read once
		// here.
		return !Achievement.GetAchievement(achievementType).Achieved;
	}

	public void RequestStoring()
	{
		if (!enabled)
			return;
		storeStats = true;
	}
	
	void OnUserStatsReceived(UserStatsReceived_t pCallback)
	{
		if (!SteamManager.Initialized)
			return;

		// we may get callbacks for other games' stats arriving, ignore them
		if (gameId != pCallback.m_nGameID)
		{
			return;
		}

		if (EResult.k_EResultOK == pCallback.m_eResult)
		{
			isStatsValid = true;
			
			if (achievementTypes == null)
				achievementTypes = (AchievementType[])System.Enum.GetValues(typeof(AchievementType));

			for (int i = 0; i < achievementTypes.Length; ++i)
			{
				// Re-reads every enum value from Steam so the cached Achieved flags match the
				// received stats.
				Achievement.GetAchievement(achievementTypes[i], true);
			}
			AchievementStats.Load(); // Load stats.
		}
		else
		{
			Debug.LogWarningFormat("RequestStats - failed, {0}", pCallback.m_eResult);
		}
	}

	void OnUserStatsStored(UserStatsStored_t pCallback)
	{
		// we may get callbacks for other games' stats arriving, ignore them
		if (gameId != pCallback.m_nGameID)
		{
			return;
		}

		switch (pCallback.m_eResult)
		{
			case EResult.k_EResultOK:
				break;
			case EResult.k_EResultInvalidParam:
				Debug.Log("StoreStats - some failed to validate");
				// Fake up a callback here so that we re-load the values.
				UserStatsReceived_t callback = new UserStatsReceived_t();
				callback.m_eResult = EResult.k_EResultOK;
				callback.m_nGameID = gameId;
				OnUserStatsReceived(callback);
				break;
			default:
				Debug.LogWarningFormat("RequestStats - failed, {0}", pCallback.m_eResult);
				break;
		}
	}
	
	void OnAchievementStored(UserAchievementStored_t pCallback)
	{
    }
}
