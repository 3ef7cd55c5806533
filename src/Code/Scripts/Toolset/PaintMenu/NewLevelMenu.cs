/*
 * Collects a name, a width and a height for a new level and opens EditorMainScene with them. Start
 * seeds the fields and sets LevelManager.Mode from whether the user is a developer, and the source
 * dropdown can change that mode later. CreateLevel rejects invalid names and asks before
 * overwriting a level that already exists under the current mode. Otherwise it builds
 * NewLevelParams with a unit tile size and hands them to the scene loader.
 */
using UIWidgets;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SOLVAZO.LevelEditor
{
    public class NewLevelMenu : BaseComponent
    {
        /// <summary>
        /// Every new level uses a 1 x 1 x 1 tile size.
        /// </summary>
        private const int TileSizeX = 1;
        private const int TileSizeY = 1;
        private const int TileSizeZ = 1;

        [SerializeField] private string levelName;
        [SerializeField] [Range(0, 5000)] private int levelWidth;
        [SerializeField] [Range(0, 5000)] private int levelHeight;

        [SerializeField] private Dropdown levelSource;
        [SerializeField] private InputField levelNameField;
        [SerializeField] private Spinner widthField;
        [SerializeField] private Spinner heightField;
        [SerializeField] private Button createButton;
        [SerializeField] private Dialog dialog;

        private void Start()
        {
            levelNameField.text = LevelName;
            // Spinner limits mirror the 0 to 5000 Range on the serialized width and height.
            widthField.Min = 0;
            widthField.Max = 5000;
            heightField.Min = 0;
            heightField.Max = 5000;
            
            widthField.Value = levelWidth;
            heightField.Value = LevelHeight;

            // Non-developers are fixed to editor custom levels; developers start on official
            // levels, with the dropdown showing source 1.
            if (!UserManager.IsUserDev)
            {
                LevelManager.Mode = LevelManager.SourceMode.EditorCustomLevels;
                levelSource.value = 0;
                levelSource.interactable = false;
            }
            else
            {
                levelSource.value = 1;
                levelSource.interactable = true;
                LevelManager.Mode = LevelManager.SourceMode.OfficialLevels;
            }
        }

        #region Properties

        public string LevelName
        {
            get { return levelName; }
            set
            {
                // Trims first, so "  Cave  " is stored as "Cave"; an invalid name is not stored,
                // and the field is reset to the last accepted name.
                value = value.Trim();
                if (LevelManager.IsValidFilename(value))
                {
                    levelNameField.text = levelName = value;
                }
                else
                {
                    levelNameField.text = levelName;
                }

                // The create button follows the stored name, not the typed text.
                createButton.interactable = levelName.Length != 0;
            }
        }

        public int LevelWidth
        {
            get { return levelWidth; }
            // No clamping here; only the spinner limits keep the value in range.
            set { levelWidth = value; }
        }

        public int LevelHeight
        {
            get { return levelHeight; }
            set { levelHeight = value; }
        }

        #endregion
        
        #region EventHandlers

        public void ChangeLevelSource(int source)
        {
            // Source 0 selects editor custom levels, and any other value selects the file-based
            // store.
            LevelManager.Mode = source == 0
                ? LevelManager.SourceMode.EditorCustomLevels
                : LevelManager.SourceMode.EditorCustomLevelsFile;
        }

        public void CreateLevel()
        {
            // The name is checked as a file name before the existence lookup, which runs against
            // whichever mode is current.
            if (!FileHelper.IsFileNameValid(LevelName))
            {
                ShowInvalidDialog();
            }
            else if (LevelManager.IsLevelNameExists(LevelName, LevelManager.Mode))
            {
                ShowOverrideDialog();
            }
            else
            {
                ConfirmCreation();
            }
        }

        // Create level action
        private bool ConfirmCreation()
        {
            // Arguments go name, height, width, then tile size.
            var newLevelParams = new LevelLoaderManager.NewLevelParams(levelName, LevelHeight, LevelWidth,
                new Vector3(TileSizeX, TileSizeY, TileSizeZ));

            ComponentSingleton<SceneLoader>.Instance.LoadNextScene("EditorMainScene", new LoadingParameters(),
                Parameters.Set("new_level", newLevelParams));

            return true;
        }

        #endregion

        public void Quit()
        {
            SceneManager.UnloadSceneAsync("EditorNewLevelScene");
        }

        private void ShowOverrideDialog()
        {
            dialog.Template().Show(
                "Overwrite Existing Level?",
                "Another level with the same name already exist.",
                new DialogActions
                {
                    {"Overwrite", ConfirmCreation},
                    {"Cancel", Dialog.Close}
                },
                "Overwrite", null, null, true, null, new Color(0f, 0f, 0f, 0.75f), null);
        }

        private void ShowInvalidDialog()
        {
            // Offers only Ok, which closes the dialog without creating anything.
            dialog.Template().Show(
                "Invalid file name",
                "The file name entered is not valid.",
                new DialogActions
                {
                    {"Ok", Dialog.Close},
                },
                "Overwrite", null, null, true, null, new Color(0f, 0f, 0f, 0.75f), null);
        }
    }
}
