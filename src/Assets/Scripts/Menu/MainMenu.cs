/*
 * Sets up the main menu and opens the other menu scenes. Start forces official-level mode, fetches
 * the chapters, and unlocks or hides the chapter button at each chapter's index. LoadChapter
 * passes the chosen chapter to the level menu scene.
 */
using C5;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : BaseComponent
{
	#region Fields

	[SerializeField] ChapterButton[] chapterButtons;

	[SerializeField] HashedArrayList<Chapter> chapters;

	#endregion

	#region Methods

	public void Start()
	{
		LevelManager.Mode = LevelManager.SourceMode.OfficialLevels;

		chapters = LevelManager.GetChapters();

		// Buttons match chapters by index, so chapterButtons needs at least as many entries as
		// there are chapters.
		for (int i = 0; i < chapters.Count; i++)
		{
			var chapter = chapters[i];

			if (chapter.Visible)
			{
				// A visible chapter unlocks if it needs no unlock, or if it is unlocked and has at
				// least one main level; otherwise its button is left as the scene set it up.
				if (!chapter.NeedUnlock ||
				    (PlayerProgression.IsChapterUnlocked(chapter) && chapter.MainLevelCount > 0))
				{
					chapterButtons[i].Unlock();
				}
			}
			else
			{
				chapterButtons[i].gameObject.SetActive(false);
			}
		}
		
		// The first button is unlocked unconditionally, even if its chapter failed the test above.
		chapterButtons[0].Unlock();
	}

	public void LoadChapter(int chapterIndex)
	{
		// chapterIndex indexes the list fetched in Start, so Start must have run first.
		SceneLoader.Instance.LoadNextScene(
			"LevelMenuScene",
			new LoadingParameters(),
			Parameters.Set(
				"chapter", chapters[chapterIndex]
			)
		);
	}

	public void LoadChapterMenu()
	{
		SceneLoader.Instance.LoadNextScene("ChapterMenuScene");
	}

	public void LoadLevelEditor()
	{
		SceneLoader.Instance.LoadNextScene("EditorStartScene", new LoadingParameters { ShowLoading = true });
	}

	public void Settings()
	{
		SceneLoader.Instance.LoadNextScene("SettingsScene");
	}

	public void StatsMenu()
	{
		SceneLoader.Instance.LoadNextScene("StatsScene");
	}

	public void Quit()
	{
		SceneLoader.Instance.LoadNextScene("ExitScene");
	}

	#endregion
}
