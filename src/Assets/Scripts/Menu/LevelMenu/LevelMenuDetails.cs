/*
 * Detail panel for the level button picked last, and the place where a level is launched. Setting
 * LevelMenuItem copies the item's texts and rebinds the popup's two actions to PlayLevel.
 * OnButtonClick either plays at once or asks through the popup whether to skip to the main level.
 * PlayLevel then picks the controls, mutation chart or game scene from the item's flags.
 */
using TMPro;
using UnityEngine;

public class LevelMenuDetails : BaseComponent
{
	#region Fields

	[SerializeField] public CanvasGroup group;

	[SerializeField] public ValidationPopup popup;

	[SerializeField] public TextMeshProUGUI title;
	[SerializeField] public TextMeshProUGUI titleOverlay;
	[SerializeField] public TextMeshProUGUI challengeTitle;
	[SerializeField] public TextMeshProUGUI challenge;
	[SerializeField] public TextMeshProUGUI objective;

	/// <summary>
	/// Null until the LevelMenuItem setter runs; OnButtonClick and PlayLevel both read it.
	/// </summary>
	LevelMenuItem levelMenuItem;

	#endregion

	#region Properties

	public LevelMenuItem LevelMenuItem
	{
		get { return levelMenuItem; }
		set
		{
			levelMenuItem = value;
			titleOverlay.text = title.text = levelMenuItem.Title;
			objective.text = levelMenuItem.Objective.Content;
			challengeTitle.text = levelMenuItem.ChallengeTitle.Content;
			challenge.text = levelMenuItem.Challenge.Content;
			// The popup's runtime listeners are replaced, not added to, so it only ever acts on
			// the item set last: validate skips to the main level, invalidate starts from the
			// first level.
			popup.SetValidateMethod(() => PlayLevel(true));
			popup.SetInvalidateMethod(() => PlayLevel(false));
		}
	}

	#endregion

	#region Methods

	public void OnButtonClick()
	{
		Chapter chapter = LevelManager.GetChapterById(levelMenuItem.ChapterId);
		ChapterLevelContainer chapterLevelContainer = chapter.GetLevelContainer(levelMenuItem.MainLevelId);

		// The popup appears only when the main level was already played and the container starts
		// on a different level than its main one; otherwise play begins from the start level.
		if (PlayerProgression.IsLevelPlayed(chapter, chapterLevelContainer) &&
		    levelMenuItem.MainLevelId != levelMenuItem.StartLevelId)
		{
			popup.Show();
		}
		else
		{
			PlayLevel(false);
		}
	}

	public void PlayLevel(bool skipIntro)
	{
		LevelManager.CurrentChapter = LevelManager.GetChapterById(levelMenuItem.ChapterId);
		// When skipIntro is true, play jumps to the main level and always ends in GameScene; when
		// false, it starts at the container's first level.
		Level level = LevelManager.GetLevelById(skipIntro ? levelMenuItem.MainLevelId : levelMenuItem.StartLevelId);

		// Controls take priority over the mutation chart when both flags are set; the chart flag
		// is handed on to the controls scene as show_mutations.
		if (!skipIntro && levelMenuItem.ShowControls)
		{
			SceneLoader.Instance.LoadNextScene(
				"ControlsScene",
				new LoadingParameters { ShowLoading = false },
				Parameters.Set("level", level, "show_mutations", levelMenuItem.ShowMutationChart)
			);
		}
		else if (!skipIntro && levelMenuItem.ShowMutationChart)
		{
			SceneLoader.Instance.LoadNextScene(
				"MutationChartScene",
				new LoadingParameters { ShowLoading = false },
				Parameters.Set("level", level)
			);
		}
		else
		{
			SceneLoader.Instance.LoadNextScene(
				"GameScene",
				new LoadingParameters { ShowLoading = true },
				Parameters.Set("level", level)
			);
		}
	}

	public void SetVisible(bool visible)
	{
		group.alpha = visible ? 1 : 0;
	}

	#endregion
}
