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

	private ulong GetNewId()
	{
		ulong num = (ulong)UnityEngine.Random.Range(1f, 1.84467441E+19f);
		while (existingIds.Contains(num))
		{
			num = (ulong)UnityEngine.Random.Range(1f, 1.84467441E+19f);
		}
		existingIds.Add(num);
		return num;
	}

	private void RemoveId(ulong id)
	{
		existingIds.Remove(id);
	}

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

	[OnDeserialized]
	internal void OnDeserialized(StreamingContext context)
	{
		existingIds.Clear();
		foreach (ChapterLevelContainer levelContainer in LevelContainers)
		{
			existingIds.Add(levelContainer.Id);
		}
	}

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

	public bool HasDuplicatedLevelIds()
	{
		HashSet<ulong> hashSet = new HashSet<ulong>();
		foreach (ChapterLevelContainer levelContainer in LevelContainers)
		{
			if (hashSet.Contains(levelContainer.Id))
			{
				return true;
			}
			hashSet.Add(levelContainer.Id);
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

	public bool ContainsLevel(ulong levelId)
	{
		ChapterLevelContainer value;
		return levels.Find((ChapterLevelContainer level) => level.Id == levelId, out value);
	}

	public ChapterLevelContainer AddLevelContainer()
	{
		ChapterLevelContainer chapterLevelContainer = new ChapterLevelContainer();
		chapterLevelContainer.Id = GetNewId();
		ChapterLevelContainer item = chapterLevelContainer;
		levels.Add(item);
		return item;
	}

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
		ChapterLevelContainer value;
		if (levels.Find((ChapterLevelContainer level) => level.Id == levelId, out value))
		{
			return value;
		}
		return null;
	}

	private int GetLevelIndex(ulong levelId, HashedArrayList<ChapterLevel> source)
	{
		return source.FindIndex((ChapterLevel level) => level.LevelId == levelId);
	}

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
		ChapterLevelContainer chapterLevelContainer = GetLevelContainer(currentLevelId, out currentLevelId);
		if (chapterLevelContainer != null)
		{
			int levelIndex = GetLevelIndex(currentLevelId, chapterLevelContainer.Levels);
			if (levelIndex == chapterLevelContainer.Levels.Count - 1)
			{
				int index = levels.IndexOf(chapterLevelContainer);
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
					ChapterLevelContainer chapterLevelContainer2 = levels[index + 1];
					nextLevel = chapterLevelContainer2.Levels[0];
					return true;
				}
			}
			else
			{
				nextLevel = chapterLevelContainer.Levels[levelIndex + 1];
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
		ChapterLevelContainer chapterLevelContainer = GetLevelContainer(currentLevelId, out parentLevel);
		if (chapterLevelContainer != null)
		{
			ChapterLevel chapterLevel = chapterLevelContainer.Levels.FirstOrDefault((ChapterLevel level) => level.LevelId == currentLevelId);
			if (chapterLevel != null)
			{
				alternateLevel = chapterLevel.AlternateLevel;
				return alternateLevel != null;
			}
		}
		alternateLevel = null;
		return false;
	}

	public HashSet<ulong> GetAllLevelIds()
	{
		HashSet<ulong> hashSet = new HashSet<ulong>();
		foreach (ChapterLevelContainer item in levels)
		{
			foreach (ChapterLevel level in item.Levels)
			{
				hashSet.Add(level.LevelId);
				if (level.AlternateLevel != null)
				{
					hashSet.Add(level.AlternateLevel.LevelId);
				}
			}
		}
		return hashSet;
	}

	public ChapterLevelContainer GetLevelContainer(ulong id)
	{
		ulong parentLevel;
		return GetLevelContainer(id, out parentLevel);
	}

	public ChapterLevelContainer GetLevelContainer(ulong id, out ulong parentLevel)
	{
		if (PlayEndCutscene && id == EndCutscene.LevelId)
		{
			parentLevel = levels.Last.Id;
			return levels.Last;
		}
		foreach (ChapterLevelContainer level in levels)
		{
			foreach (ChapterLevel level2 in level.Levels)
			{
				if (level2.LevelId == id || (level2.AlternateLevel != null && level2.AlternateLevel.LevelId == id))
				{
					parentLevel = level2.LevelId;
					return level;
				}
			}
		}
		parentLevel = 0uL;
		return null;
	}
}
