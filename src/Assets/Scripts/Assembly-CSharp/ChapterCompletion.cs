/*
 * Tracks per-container progress for one chapter, keyed by container Id, and keeps running counts
 * of finished levels and completed challenges. Entries are created on first access, by queries as
 * well as updates, and the counts are recomputed by Load and after each RegisterLevelCompletion.
 */
using C5;
using System;
using System.Collections.Generic;

[Serializable]
public class ChapterCompletion
{
	public Chapter Chapter;

	public ulong ChapterId;

	public int UnlockedChallenges { get; private set; }

	public int FinishedLevels { get; private set; }

	public Dictionary<ulong, LevelCompletion> LevelCompletion = new Dictionary<ulong, LevelCompletion>(10);

	public ChapterCompletion(ulong chapterId)
	{
		ChapterId = chapterId;
	}

	public void Load()
	{
		UpdateCompletion();
	}

	public bool IsLevelPlayed(ChapterLevelContainer level)
	{
		LevelCompletion levelCompletion = GetLevelCompletion(level);
		return levelCompletion.Played || levelCompletion.Finished;
	}

	public bool IsLevelFinished(ChapterLevelContainer level)
	{
		return GetLevelCompletion(level).Finished;
	}

	public bool IsLevelUnlocked(ChapterLevelContainer level)
	{
		return !GetLevelCompletion(level).Locked;
	}

	public bool IsLevelChallengeComplete(ChapterLevelContainer level)
	{
		return GetLevelCompletion(level).ChallengeComplete;
	}

	public void UnlockLevel(ChapterLevelContainer level)
	{
		if (level != null)
		{
			GetLevelCompletion(level).Locked = false;
		}
	}

	public void RegisterLevelAsPlayed(ChapterLevelContainer level)
	{
		if (level != null)
		{
			GetLevelCompletion(level).Played = true;
		}
	}

	/// <summary>
	/// Finishing also unlocks and marks the level played. ChallengeComplete only moves from false
	/// to true, so a later run without the challenge keeps an earlier success.
	/// </summary>
	public void RegisterLevelCompletion(ChapterLevelContainer level, bool challengeComplete)
	{
		if (level != null)
		{
			LevelCompletion levelCompletion = GetLevelCompletion(level);
			levelCompletion.Locked = false;
			levelCompletion.Finished = true;
			levelCompletion.Played = true;
			if (!levelCompletion.ChallengeComplete)
			{
				levelCompletion.ChallengeComplete = challengeComplete;
			}
			UpdateCompletion();
		}
	}

	/// <summary>
	/// Counts challenges only among finished levels: entries finished with challenge, finished
	/// without, and unfinished with ChallengeComplete give FinishedLevels 2 and UnlockedChallenges
	/// 1.
	/// </summary>
	private void UpdateCompletion()
	{
		UnlockedChallenges = 0;
		FinishedLevels = 0;
		foreach (LevelCompletion value in LevelCompletion.Values)
		{
			if (value.Finished)
			{
				FinishedLevels++;
				if (value.ChallengeComplete)
				{
					UnlockedChallenges++;
				}
			}
		}
	}

	/// <summary>
	/// Adds a fresh LevelCompletion the first time a container is asked about; a null container
	/// throws ArgumentNullException, which the Is... queries pass on.
	/// </summary>
	private LevelCompletion GetLevelCompletion(ChapterLevelContainer levelContainer)
	{
		if (levelContainer == null)
		{
			throw new ArgumentNullException("levelContainer");
		}
		if (!LevelCompletion.ContainsKey(levelContainer.Id))
		{
			LevelCompletion value = new LevelCompletion(levelContainer.Id);
			LevelCompletion.Add(levelContainer.Id, value);
		}
		return LevelCompletion[levelContainer.Id];
	}
}
