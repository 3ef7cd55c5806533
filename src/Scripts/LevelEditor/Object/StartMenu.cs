/*
 * Acts as the level editor's start screen: it loads the editor main UI scene once and, on request,
 * stacks each sub-menu scene on top additively.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SOLVAZO.LevelEditor
{
	public class StartMenu : BaseComponent
	{
		protected override void OnAwake()
		{
			// check levelEditorUi instance to avoid loading main ui scene twice
			if (!ComponentSingleton<LevelEditorUi>.HasInstance())
				SceneManager.LoadScene("EditorMainUiScene", LoadSceneMode.Additive);
		}

		/// <summary>
		/// Additive loading adds another copy of the scene each time this is called.
		/// </summary>
		public void OpenNewLevelMenu()
		{
			SceneManager.LoadScene("EditorNewLevelScene", LoadSceneMode.Additive);
		}

		public void OpenLoadLevelMenu()
		{
			SceneManager.LoadScene("EditorLoadLevelScene", LoadSceneMode.Additive);
		}
		
		public void OpenEditChaptersMenu()
		{
			SceneManager.LoadScene("EditorEditChapterScene", LoadSceneMode.Additive);

		}

		public void OpenPublishMenu()
		{
			SceneManager.LoadScene("EditorPublishScene", LoadSceneMode.Additive);
		}

		/// <summary>
		/// Leaves the editor through SceneLoader rather than an additive load.
		/// </summary>
		public void Quit()
		{

			SceneLoader.Instance.LoadNextScene("MainMenuScene");
		}
	}
}
