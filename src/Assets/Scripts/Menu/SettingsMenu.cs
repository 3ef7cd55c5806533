/*
 * Runs the settings screen both from the main menu and in game, telling the two apart by whether a
 * GameManager instance exists. ShowSettings shows one page at a time. Closing saves modified
 * settings, waits one frame, then either unloads SettingsScene in game or returns to the main
 * menu.
 */
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SettingsMenu : BaseComponent
{
	#region Fields

	[SerializeField] GameObject eventListenerContainer;
	[SerializeField] GameObject[] settingsContainer;
	[SerializeField] Toggle generalToggle;

	/// <summary>
	/// Decides how Close leaves the screen and is passed on to GameSettings.Save.
	/// </summary>
	bool ingame;

	#endregion

	#region Methods

	protected override void OnCreate()
	{
		ingame = GameManager.Instance != null;

		if (!ingame)
		{
			eventListenerContainer.SetActive(true);
		}
	}

	public void Start()
	{
		EscapeManager.Instance.RegisterEscape(Close);

		generalToggle.isOn = true;
	}

	public void ShowSettings(int group)
	{
		// An out-of-range group leaves every page as it was.
		if (settingsContainer.IsIndexValid(group))
		{
			// Every page is hidden first, so exactly one stays active.
			foreach (var settings in settingsContainer)
			{
				settings.SetActive(false);
			}

			settingsContainer[group].SetActive(true);
		}
	}

	public void Close()
	{
		EscapeManager.Instance.UnregisterCurrent();
		StartCoroutine(CloseAsync());
	}

	IEnumerator CloseAsync()
	{
		if (GameSettings.IsModified())
		{
			GameSettings.Save(true, ingame);
		}

		yield return Wait.ForEndOfFrame;

		if (ingame)
		{
			SceneManager.UnloadSceneAsync("SettingsScene");
			PauseMenu.IngameSettingsShowed = false;
		}
		else
		{
			SceneNavigation.LoadMainMenu();
		}
	}

	/// <summary>
	/// Settings changed but not saved through Close are still saved when the application quits.
	/// </summary>
	protected override void OnApplicationQuit()
	{
		base.OnApplicationQuit();
		
		if (GameSettings.IsModified())
		{
			GameSettings.Save(true, ingame);
		}
	}

	#endregion
}
