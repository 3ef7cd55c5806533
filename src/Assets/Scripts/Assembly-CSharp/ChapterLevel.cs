/*
 * One level slot in a container, identified and compared by LevelId; IsMain and IsAlternate raise
 * OnChange only when their value actually changes.
 */
using Newtonsoft.Json;
using System;

public class ChapterLevel
{
	public ChapterLevelContainer Container;

	public ChapterLevel AlternateLevel;

	private bool isMain;

	private bool isAlternate;

	[JsonIgnore]
	public Action OnChange;

	public ulong LevelId { get; private set; }

	public bool IsMain
	{
		get
		{
			return isMain;
		}
		set
		{
			if (value != isMain)
			{
				isMain = value;
				if (OnChange != null)
				{
					OnChange();
				}
			}
		}
	}

	public bool IsAlternate
	{
		get
		{
			return isAlternate;
		}
		set
		{
			if (value != isAlternate)
			{
				isAlternate = value;
				if (OnChange != null)
				{
					OnChange();
				}
			}
		}
	}

	public ChapterLevel(ulong levelId)
	{
		LevelId = levelId;
	}

	public override bool Equals(object obj)
	{
		ChapterLevel chapterLevel = obj as ChapterLevel;
		return chapterLevel != null && chapterLevel.LevelId == LevelId;
	}

	/// <summary>
	/// Derived from LevelId, so levels equal under Equals share a hash.
	/// </summary>
	public override int GetHashCode()
	{
		return (int)LevelId;
	}
}
