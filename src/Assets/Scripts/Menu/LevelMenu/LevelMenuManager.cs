/*
 * Builds the level menu for one chapter and handles leaving it. Start reads the scene parameters:
 * a chapter creates one button per level container and shows the chapter sprite if one is mapped,
 * while source_mode and keep_source_mode decide whether LevelManager.Mode is kept or reset to
 * OfficialLevels. Close goes back to the chapter menu for editor sources and to the main menu
 * otherwise. Escape handling is registered in Start and unregistered in OnDestroy.
 */
using C5;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelMenuManager : ComponentSingleton<LevelMenuManager>
{
	#region Fields

	[SerializeField] LevelMenuDetails levelDetails;
	[SerializeField] LevelMenuItem buttonPrefab;

	[SerializeField] RectTransform levelContainer;

	[SerializeField] ChapterSpriteDictionary chapterSprites;

	[SerializeField] Image chapterImage;

	[SerializeField] ToggleGroup group;

	[SerializeField] TextMeshProUGUI chapterTitle;
	[SerializeField] TextMeshProUGUI chapterTitleOverlay;

	#endregion

	public LevelMenuDetails LevelDetails
	{
		get { return levelDetails; }
	}

	#region Methods

	public void Close()
	{
		switch (LevelManager.Mode)
		{
			case LevelManager.SourceMode.EditorDownloaded:
			case LevelManager.SourceMode.EditorLocal:
				SceneLoader.Instance.LoadPreviousScene("ChapterMenuScene");
				return;
			default:
				SceneNavigation.LoadMainMenu();
				return;
		}
	}

	protected override void OnCreate()
	{
	}

	void Start()
	{
		chapterImage.enabled = false;

		levelDetails.SetVisible(false);

		Parameters param = SceneLoader.Instance.CurrentSceneParams;
		// Stays true, so Mode is reset to OfficialLevels, unless a source_mode or keep_source_mode
		// parameter is present, including when no parameters were passed at all.
		bool modeDefined = true;
		if (!param.IsEmpty)
		{
			if (param.ContainsKey("chapter"))
			{
				Chapter chapter = param.GetValue<Chapter>("chapter");

				if (chapter != null)
				{
					Initialize(chapter);
					ulong chapterId = chapter.Id;

					if (chapterSprites.ContainsKey(chapterId))
					{
						chapterImage.enabled = true;
						chapterImage.sprite = chapterSprites[chapterId];
					}
				}
				else
				{
					Debug.LogErrorFormat("Cannot load level menu correctly, chapter is null.");
				}
			}

			// An explicit source_mode replaces the mode; keep_source_mode leaves whatever Mode was
			// already set.
			if (param.ContainsKey("source_mode"))
			{
				LevelManager.Mode = param.GetValue<LevelManager.SourceMode>("source_mode");
				modeDefined = false;
			}

			if (param.ContainsKey("keep_source_mode"))
			{
				modeDefined = false;
			}
		}

		if (modeDefined)
		{
			LevelManager.Mode = LevelManager.SourceMode.OfficialLevels;
		}
		
		EscapeManager.Instance.RegisterEscape(Close);
	}

	public void OnDestroy()
	{
		if (ApplicationClosing)
		{
			return;
		}
		
		EscapeManager.Instance.UnregisterCurrent();
	}

	void Initialize(Chapter chapter)
	{
		chapterTitleOverlay.text = chapterTitle.text = chapter.Title.Content;

		for (int i = 0; i < chapter.LevelContainers.Count; i++)
		{
			var container = chapter.LevelContainers[i];
			// Null only for the first container, and that case never reaches IsLevelFinished
			// because i == 0 short-circuits the test below.
			ChapterLevelContainer previousContainer = chapter.LevelContainers.Count > 1 && i > 0 ? chapter.LevelContainers[i - 1] : null;

			// True means playable, since it feeds Locked, which sets interactable. A level is
			// playable if it is the first one, is unlocked, or the previous container is finished.
			// Example: with three containers and only the first finished, buttons 0 and 1 are
			// playable and button 2 is not unless it was unlocked.
			bool locked = i == 0 ||
			              PlayerProgression.IsLevelUnlocked(chapter, container) ||
			              PlayerProgression.IsLevelFinished(chapter, previousContainer);
			
			var button = Instantiate(buttonPrefab);

			button.ChapterId = chapter.Id;
			// When the first level is also the main level, the two ids are equal and the details
			// panel never offers to skip the intro.
			button.StartLevelId = container.Levels[0].LevelId;
			button.MainLevelId = container.GetMainLevel().LevelId;
			button.ShowControls = container.ShowControls;

			button.Title = container.Title.Content;
			button.Objective = container.Objective;
			button.ChallengeTitle = container.ChallengeTitle;
			button.Challenge = container.Challenge;
			button.ChallengeComplete = PlayerProgression.IsLevelChallengeComplete(chapter, container);
			// Locked must come after ChallengeComplete, because setting Locked to false clears the
			// challenge mark; in the other order, an unplayable level could show a completed
			// challenge.
			button.Locked = locked;
			button.ShowMutationChart = container.ShowMutationChart;

			button.Group = group;

			// Passing false drops the prefab's world position so the button takes its place in the
			// container layout.
			button.transform.SetParent(levelContainer, false);
		}
	}

	#endregion
}
