
/*
 * Runs the level editor's main menu, with file actions such as new, load, save, save-as, rename,
 * settings, play and quit. From OnCreate until OnDestroy it listens to
 * LevelLoaderManager.OnLevelLoaded, and in edit mode it resets the menu and shows the loaded
 * level's name. Each action first closes the menu through its toggle. Sub-menus load as additive
 * scenes over the editor, while play, quit and close replace the scene through SceneLoader.
 */
namespace SOLVAZO.LevelEditor
{
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;

    public class MainMenu : EditorBaseMenu
    {
        [SerializeField] private Canvas canvas;
        [SerializeField] private GameObject mainMenuContainer;
        [SerializeField] private Toggle mainMenuButton;
        [SerializeField] private Text levelName;

        public Canvas Canvas
        {
            get { return canvas; }
            set { canvas = value; }
        }

        protected override void OnCreate()
        {
            // Subscribes to a static event, which is why OnDestroy removes the handler; otherwise
            // the event would keep calling into a destroyed menu.
            LevelLoaderManager.OnLevelLoaded += OnLevelLoaded;
        }

        private void OnLevelLoaded(bool newLevel)
        {
            // Loads outside edit mode leave the menu untouched.
            if (Execution.SceneMode != Execution.Mode.Edition)
            {
                return;
            }

            CloseMainMenu();
            mainMenuContainer.SetActive(false);
            levelName.text = LevelEditor.CurrentLevel.Name;
        }

        public void SetLevelName(string name)
        {
            levelName.text = name;
        }

        public void OpenMainMenu(bool open)
        {
            mainMenuContainer.SetActive(open);
        }

        public void CloseMainMenu()
        {
            // Only turns the toggle off; the container itself is shown or hidden through
            // OpenMainMenu.
            mainMenuButton.isOn = false;
        }

        #region Event Handlers

        public void QuitLevelEditor()
        {
            ComponentSingleton<SceneLoader>.Instance.LoadNextScene("EditorStartScene");
        }

        public void PlayCurrentLevel()
        {
            // Saves first so the game scene gets the current edits; the two parameter sets differ
            // only in the Preview mode entry.
            SaveCurrentLevel();
            ComponentSingleton<SceneLoader>.Instance.LoadNextScene(
                "GameScene",
                new LoadingParameters {ShowLoading = true},
                Parameters.Set("level", LevelEditor.CurrentLevel, "mode", Execution.Mode.Preview),
                Parameters.Set("level", LevelEditor.CurrentLevel));
        }

        public void CloseLevelEditor()
        {
            CloseMainMenu();
            ComponentSingleton<SceneLoader>.Instance.LoadNextScene("MainMenuScene");
        }

        public void OpenNewLevelMenu()
        {
            CloseMainMenu();
            // Additive loading keeps the editor scene alive under the sub-menu, which unloads
            // itself when closed.
            SceneManager.LoadScene("EditorNewLevelScene", LoadSceneMode.Additive);
        }

        public void OpenLoadLevelMenu()
        {
            CloseMainMenu();
            SceneManager.LoadScene("EditorLoadLevelScene", LoadSceneMode.Additive);
        }

        public void ReloadCurrentLevel()
        {
            CloseMainMenu();
            LevelEditor.ReloadLevel();
        }

        public void SaveCurrentLevel()
        {
            CloseMainMenu();
            LevelEditor.SaveLevel();
        }

        public void SaveAsCurrentLevel()
        {
            CloseMainMenu();
            // SaveAs and Rename share one scene; the static SaveMode set beforehand tells that
            // scene which operation to run.
            RenameLevelMenu.SaveMode = RenameLevelMenu.SaveType.SaveAs;
            SceneManager.LoadScene("EditorRenameLevelScene", LoadSceneMode.Additive);
        }

        public void RenameCurrentLevel()
        {
            CloseMainMenu();
            RenameLevelMenu.SaveMode = RenameLevelMenu.SaveType.Rename;
            SceneManager.LoadScene("EditorRenameLevelScene", LoadSceneMode.Additive);
        }

        public void OpenSettingsMenu()
        {
            CloseMainMenu();
            SceneManager.LoadScene("EditorSettingScene", LoadSceneMode.Additive);
        }

        #endregion

        public void OnDestroy()
        {
            LevelLoaderManager.OnLevelLoaded -= OnLevelLoaded;
        }
    }
}
