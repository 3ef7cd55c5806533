/*
 * Single helper that returns to the main menu scene through SceneLoader's previous-scene load.
 */
using UnityEngine.SceneManagement;

public static class SceneNavigation
{
	public static void LoadMainMenu()
	{
		SceneLoader.Instance.LoadPreviousScene("MainMenuScene");
	}
}
