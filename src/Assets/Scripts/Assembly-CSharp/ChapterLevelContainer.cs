/*
 * Groups a main level with its sibling levels under one container Id, plus the texts shown for it.
 */
using C5;

public class ChapterLevelContainer
{
	public ulong Id;

	public HashedArrayList<ChapterLevel> Levels = new HashedArrayList<ChapterLevel>();

	public LocalizableString Title = new LocalizableString();

	public LocalizableString Objective = new LocalizableString();

	public LocalizableString ChallengeTitle = new LocalizableString();

	public LocalizableString Challenge = new LocalizableString();

	public bool ShowControls;

	public bool ShowMutationChart;

	/// <summary>
	/// Falls back to the first level when none is flagged IsMain; an empty Levels list has no
	/// fallback.
	/// </summary>
	public ChapterLevel GetMainLevel()
	{
		foreach (ChapterLevel level in Levels)
		{
			if (level.IsMain)
			{
				return level;
			}
		}
		return Levels[0];
	}
}
