/*
 * Singleton pause screen. InitText fills the chapter, level, objective and challenge texts from
 * LevelManager's current chapter and level, and reruns whenever the language changes. If either is
 * missing or the level has no container, it blanks them all instead. ShowPause opens or closes the
 * menu. It sets button interactivity, closes both confirmation popups, hides the dialogue canvas
 * while open and blurs the camera. It also trims which buttons and objective texts appear,
 * depending on the startup pause and level settings.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PauseMenu : ComponentSingleton<PauseMenu>
{
	[SerializeField]
	private GameObject content;

	[SerializeField]
	private Animator animation;

	[SerializeField]
	private SoundPlayer playSound;

	[SerializeField]
	private ValidationPopup closePopup;

	[SerializeField]
	private ValidationPopup retryPopup;

	[SerializeField]
	private TextMeshProUGUI chapterName;

	[SerializeField]
	private TextMeshProUGUI chapterNameOver;

	[SerializeField]
	private TextMeshProUGUI levelName;

	[SerializeField]
	private TextMeshProUGUI levelNameOver;

	[SerializeField]
	private TextMeshProUGUI objectiveMainTitle;

	[SerializeField]
	private TextMeshProUGUI objectiveContent;

	[SerializeField]
	private TextMeshProUGUI challengeMainTitle;

	[SerializeField]
	private TextMeshProUGUI challengeTitle;

	[SerializeField]
	private TextMeshProUGUI challenge;

	[SerializeField]
	private Button continueButton;

	[SerializeField]
	private Button retryButton;

	[SerializeField]
	private Button quitButton;

	[SerializeField]
	private Button settingsButton;

	/// <summary>
	/// Once ShowSettings sets it, further requests don't load the settings scene again until
	/// something sets it back to false.
	/// </summary>
	public static bool IngameSettingsShowed;

	public void SetActive(bool state)
	{
		content.SetActive(state);
	}

	public void HideContent()
	{
		content.SetActive(false);
	}

	/// <summary>
	/// Passing true hides the dialogue canvas; false shows it.
	/// </summary>
	public void HideDialogues(bool state)
	{
		ComponentSingleton<GameHud>.Instance.DialoguesCanvas.enabled = !state;
	}

	private void Start()
	{
		InitText();
		LanguageManager.OnLanguageChanged += InitText;
	}

	private void OnDestroy()
	{
		LanguageManager.OnLanguageChanged -= InitText;
	}

	private void InitText()
	{
		Chapter currentChapter = LevelManager.CurrentChapter;
		Level currentLevel = LevelManager.CurrentLevel;
		bool clearTexts = true;
		if (currentChapter != null && currentLevel != null)
		{
			ChapterLevelContainer levelContainer = currentChapter.GetLevelContainer(LevelManager.CurrentLevel.Id);
			if (levelContainer != null)
			{
				// The plain and 'Over' text of each name always receive the same string.
				chapterNameOver.text = (chapterName.text = currentChapter.Title.Content);
				levelNameOver.text = (levelName.text = levelContainer.Title.Content);
				objectiveContent.text = levelContainer.Objective.Content;
				challengeTitle.text = levelContainer.ChallengeTitle.Content;
				challenge.text = levelContainer.Challenge.Content;
				clearTexts = false;
			}
		}
		if (clearTexts)
		{
			chapterNameOver.text = (chapterName.text = "");
			levelNameOver.text = (levelName.text = "");
			objectiveContent.text = "";
			challengeTitle.text = "";
			challenge.text = "";
		}
	}

	public void ShowSettings(bool state)
	{
		if (!IngameSettingsShowed)
		{
			// Loads the settings scene additively, on top of the running level.
			ComponentSingleton<SceneLoader>.Instance.LoadSceneAdditive("SettingsScene", true);
			IngameSettingsShowed = true;
		}
	}

	public void ShowPause(bool show)
	{
		// Buttons are interactable only while showing, so they can't be pressed during the hide
		// animation.
		retryButton.interactable = show;
		quitButton.interactable = show;
		continueButton.interactable = show;
		settingsButton.interactable = show;
		// Content is activated even when hiding, so the Hide animation has an active object to
		// play on.
		content.SetActive(true);
		closePopup.SetActive(false);
		retryPopup.SetActive(false);
		ComponentSingleton<GameHud>.Instance.DialoguesCanvas.enabled = !show;
		animation.Play((!show) ? "Hide" : "Show");
		ComponentSingleton<CameraManager>.Instance.Blur(show);
		if (show)
		{
			// During the startup pause only the continue button stays, and the return skips the
			// objective checks below.
			if (GameManager.Instance.StartupPause)
			{
				retryButton.gameObject.SetActive(false);
				settingsButton.gameObject.SetActive(false);
				quitButton.gameObject.SetActive(false);
				return;
			}
			// Objective and challenge texts are hidden for non-Normal levels or when the level
			// asks to hide its objective.
			if (ComponentSingleton<LevelSettings>.Instance.LevelType != LevelType.Normal || ComponentSingleton<LevelSettings>.Instance.HideObjective)
			{
				objectiveMainTitle.gameObject.SetActive(false);
				challengeMainTitle.gameObject.SetActive(false);
				objectiveContent.gameObject.SetActive(false);
				challengeTitle.gameObject.SetActive(false);
				challenge.gameObject.SetActive(false);
			}
			retryButton.gameObject.SetActive(true);
			settingsButton.gameObject.SetActive(true);
			quitButton.gameObject.SetActive(true);
		}
		else
		{
			playSound.Play();
		}
	}
}
