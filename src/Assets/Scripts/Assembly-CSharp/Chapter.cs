/*
 * Holds a chapter's ordered level containers, each with a main level and optional alternates, and
 * walks that order to find the next level. Container ids are random and tracked in existingIds,
 * which deserialization and FixDuplicatedLevelIdentifiers refill and RemoveLevelContainer trims,
 * so GetNewId skips ids already recorded. GetLevelContainer maps any level id, alternates
 * included, to its container and main level id, and GetNextLevel and GetAlternateLevel build on
 * it.
 */
using C5;
using Newtonsoft.Json;
using Steamworks;
using System;
using System.Linq;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class Chapter : IIndexedFile
{
	[JsonProperty]
	private readonly HashedArrayList<ChapterLevelContainer> levels = new HashedArrayList<ChapterLevelContainer>();

	private readonly HashSet<ulong> existingIds = new HashSet<ulong>();

	public LocalizableString Title = new LocalizableString();

	public string Description = "";

	public string IconPath = "";

	public bool Visible = true;

	public bool NeedUnlock = true;

	public ERemoteStoragePublishedFileVisibility Visibility;

	/// <summary>
	/// When set, EndCutscene follows the last container's last level, and finishing it moves on to
	/// the next chapter.
	/// </summary>
	public bool PlayEndCutscene;

	public ChapterLevel EndCutscene;

	public ulong Id { get; set; }

	public bool Published { get; set; }

	public bool InContest { get; set; }

	public ulong SteamWorkshopId { get; set; }

	[JsonIgnore]
	public string Name { get; set; }

	[JsonIgnore]
	public string Path { get; set; }

	/// <summary>
	/// Redraws until the id is absent from existingIds, then records it so no later call returns
	/// it.
	/// </summary>
	private ulong GetNewId()
	{
		ulong id = (ulong)UnityEngine.Random.Range(1f, 1.84467441E+19f);
		while (existingIds.Contains(id))
		{
			id = (ulong)UnityEngine.Random.Range(1f, 1.84467441E+19f);
		}
		existingIds.Add(id);
		return id;
	}

	private void RemoveId(ulong id)
	{
		existingIds.Remove(id);
	}

	/// <summary>
	/// Hash and equality use only Id, so a copy reloaded from disk still matches the indexed
	/// chapter.
	/// </summary>
	public override int GetHashCode()
	{
		return Id.GetHashCode();
	}

	public override bool Equals(object obj)
	{
		Chapter chapter = obj as Chapter;
		if (chapter == null)
		{
			return false;
		}
		return chapter.Id == Id;
	}

	/// <summary>
	/// Rebuilds existingIds from the loaded containers so new ids avoid them; duplicates already
	/// present are left as they are.
	/// </summary>
	[OnDeserialized]
	internal void OnDeserialized(StreamingContext context)
	{
		existingIds.Clear();
		foreach (ChapterLevelContainer levelContainer in LevelContainers)
		{
			existingIds.Add(levelContainer.Id);
		}
	}

	/// <summary>
	/// Keeps the first container with each id and gives later repeats a fresh one: for ids [5, 7,
	/// 5] the third container is renumbered.
	/// </summary>
	public void FixDuplicatedLevelIdentifiers()
	{
		existingIds.Clear();
		foreach (ChapterLevelContainer levelContainer in LevelContainers)
		{
			if (existingIds.Contains(levelContainer.Id))
			{
				ulong newId = GetNewId();
				levelContainer.Id = newId;
			}
			existingIds.Add(levelContainer.Id);
		}
	}

	/// <summary>
	/// Reports the first repeated container id without changing existingIds.
	/// </summary>
	public bool HasDuplicatedLevelIds()
	{
		HashSet<ulong> seenIds = new HashSet<ulong>();
		foreach (ChapterLevelContainer levelContainer in LevelContainers)
		{
			if (seenIds.Contains(levelContainer.Id))
			{
				return true;
			}
			seenIds.Add(levelContainer.Id);
		}
		return false;
	}

	[JsonIgnore]
	public bool Empty
	{
		get
		{
			return levels.Count <= 0;
		}
	}

	/// <summary>
	/// Requires at least one container; check Empty first.
	/// </summary>
	[JsonIgnore]
	public ChapterLevelContainer FirstLevel
	{
		get
		{
			return levels[0];
		}
	}

	[JsonIgnore]
	public ChapterLevelContainer LastLevel
	{
		get
		{
			return levels[MainLevelCount - 1];
		}
	}

	[JsonIgnore]
	public HashedArrayList<ChapterLevelContainer> LevelContainers
	{
		get
		{
			return levels;
		}
	}

	[JsonIgnore]
	public int MainLevelCount
	{
		get
		{
			return levels.Count;
		}
	}

	/// <summary>
	/// Matches container ids, not ChapterLevel.LevelId.
	/// </summary>
	public bool ContainsLevel(ulong levelId)
	{
		ChapterLevelContainer value;
		return levels.Find((ChapterLevelContainer level) => level.Id == levelId, out value);
	}

	public ChapterLevelContainer AddLevelContainer()
	{
		ChapterLevelContainer container = new ChapterLevelContainer();
		container.Id = GetNewId();
		levels.Add(container);
		return container;
	}

	/// <summary>
	/// The first level added to an empty container becomes its main level.
	/// </summary>
	public ChapterLevel AddLevelToContainer(ChapterLevelContainer container, ChapterLevel level)
	{
		container.Levels.Add(level);
		level.Container = container;
		if (container.Levels.Count == 1)
		{
			level.IsMain = true;
		}
		return level;
	}

	/// <summary>
	/// Frees the id for reuse by GetNewId.
	/// </summary>
	public void RemoveLevelContainer(ChapterLevelContainer chapterLevel)
	{
		RemoveId(chapterLevel.Id);
		levels.Remove(chapterLevel);
	}

	public void RemoveLevelFromContainer(ChapterLevelContainer container, ChapterLevel chapterLevel)
	{
		container.Levels.Remove(chapterLevel);
	}

	public ChapterLevelContainer GetLevel(ulong levelId)
	{
		ChapterLevelContainer container;
		if (levels.Find((ChapterLevelContainer level) => level.Id == levelId, out container))
		{
			return container;
		}
		return null;
	}

	private int GetLevelIndex(ulong levelId, HashedArrayList<ChapterLevel> source)
	{
		return source.FindIndex((ChapterLevel level) => level.LevelId == levelId);
	}

	/// <summary>
	/// An alternate level resolves to its main level, so it is followed by whatever follows that
	/// main level. Example: containers A [L1, L2] and B [L3]; L1 leads to L2, L2 to L3, and L3 to
	/// EndCutscene when PlayEndCutscene is set, else to the next chapter's first level, else false.
	/// </summary>
	public bool GetNextLevel(ulong currentLevelId, out ChapterLevel nextLevel, out Chapter nextChapter)
	{
		nextChapter = this;
		if (PlayEndCutscene && currentLevelId == EndCutscene.LevelId)
		{
			nextChapter = LevelManager.GetNextChapter(this);
			if (nextChapter != null)
			{
				nextLevel = nextChapter.FirstLevel.Levels[0];
				return true;
			}
			nextLevel = null;
			return false;
		}
		// currentLevelId now holds the main level id of the match.
		ChapterLevelContainer container = GetLevelContainer(currentLevelId, out currentLevelId);
		if (container != null)
		{
			int levelIndex = GetLevelIndex(currentLevelId, container.Levels);
			if (levelIndex == container.Levels.Count - 1)
			{
				int index = levels.IndexOf(container);
				if (index == levels.Count - 1)
				{
					if (PlayEndCutscene)
					{
						nextLevel = EndCutscene;
						return true;
					}
					nextChapter = LevelManager.GetNextChapter(this);
					if (nextChapter != null)
					{
						nextLevel = nextChapter.FirstLevel.Levels[0];
						return true;
					}
				}
				else
				{
					nextLevel = levels[index + 1].Levels[0];
					return true;
				}
			}
			else
			{
				nextLevel = container.Levels[levelIndex + 1];
				return true;
			}
		}
		nextLevel = null;
		return false;
	}

	public bool GetAlternateLevel(ulong currentLevelId, out ChapterLevel alternateLevel)
	{
		if (PlayEndCutscene && currentLevelId == EndCutscene.LevelId)
		{
			alternateLevel = null;
			return false;
		}
		ulong parentLevel;
		ChapterLevelContainer container = GetLevelContainer(currentLevelId, out parentLevel);
		if (container != null)
		{
			// Searches for currentLevelId itself, so an id found only as an alternate gives false.
			ChapterLevel currentLevel = container.Levels.FirstOrDefault((ChapterLevel level) => level.LevelId == currentLevelId);
			if (currentLevel != null)
			{
				alternateLevel = currentLevel.AlternateLevel;
				return alternateLevel != null;
			}
		}
		alternateLevel = null;
		return false;
	}

	/// <summary>
	/// EndCutscene is included only if it also sits in a container.
	/// </summary>
	public HashSet<ulong> GetAllLevelIds()
	{
		HashSet<ulong> levelIds = new HashSet<ulong>();
		foreach (ChapterLevelContainer container in levels)
		{
			foreach (ChapterLevel level in container.Levels)
			{
				levelIds.Add(level.LevelId);
				if (level.AlternateLevel != null)
				{
					levelIds.Add(level.AlternateLevel.LevelId);
				}
			}
		}
		return levelIds;
	}

	public ChapterLevelContainer GetLevelContainer(ulong id)
	{
		ulong parentLevel;
		return GetLevelContainer(id, out parentLevel);
	}

	/// <summary>
	/// parentLevel gets the main level's id, or 0 when nothing matches; the end cutscene maps to
	/// the last container, with parentLevel set to that container's Id.
	/// </summary>
	public ChapterLevelContainer GetLevelContainer(ulong id, out ulong parentLevel)
	{
		if (PlayEndCutscene && id == EndCutscene.LevelId)
		{
			parentLevel = levels.Last.Id;
			return levels.Last;
		}
		foreach (ChapterLevelContainer container in levels)
		{
			foreach (ChapterLevel level in container.Levels)
			{
				if (level.LevelId == id || (level.AlternateLevel != null && level.AlternateLevel.LevelId == id))
				{
					parentLevel = level.LevelId;
					return container;
				}
			}
		}
		parentLevel = 0uL;
		return null;
	}
}
