/*
 * Drives a level browser with two tabs: tab 0 lists the editor's own levels to open or delete, and
 * tab 1 lists official levels to import under a new name. The FilterListAsync coroutine rebuilds a
 * tab's ListView and sets the global LevelManager.Mode for that tab before reading levels.
 * SelectTab fills a tab the first time it is shown, and filter edits, source changes and deletions
 * refill it. Selection handlers store the chosen name and enable buttons; loading or importing
 * passes a level to EditorMainScene, and Quit unloads this additive scene.
 */
using System.Collections;
using C5;
using UIWidgets;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SOLVAZO.LevelEditor
{
    public class LoadLevelMenu : BaseComponent
    {
        [SerializeField] private Dropdown sourceDropdown;
        [SerializeField] private ListView loadList;
        [SerializeField] private ListView importList;
        [SerializeField] private Button loadButton;
        [SerializeField] private Button removeButton;
        [SerializeField] private Button importButton;
        [SerializeField] private InputField filterLoadList;
        [SerializeField] private InputField filterImportList;
        [SerializeField] private Dialog dialog;

        /// <summary>
        /// Records whether each tab (0 load, 1 import) has been filled once; indexed directly by
        /// tab number.
        /// </summary>
        private readonly bool[] initTabs = new bool[2];
        private string levelToLoad;
        private string levelToImport;
        /// <summary>
        /// Target name for an import as typed by the user; the import button is enabled only while
        /// it is a valid filename.
        /// </summary>
        private string newImportName;
        private int currentTab;

        protected override void OnCreate()
        {
            // All actions stay disabled until a level is selected or a valid import name is typed.
            loadButton.interactable = false;
            removeButton.interactable = false;
            importButton.interactable = false;

            var isUserDev = UserManager.IsUserDev;
            // Developers start on source 1 (file-based custom levels) and may change it; others
            // are locked to source 0.
            if (isUserDev)
            {
                sourceDropdown.value = 1;
                sourceDropdown.interactable = true;
            }
            else
            {
                sourceDropdown.value = 0;
                sourceDropdown.interactable = false;
            }
        }

        /// <summary>
        /// Reads the filter text of the given tab's field and runs the list fill as a nested
        /// coroutine; a tab other than 0 or 1 gets an empty filter.
        /// </summary>
        public IEnumerator FilterTabAsync(int tabIndex)
        {
            var filter = "";
            switch (tabIndex)
            {
                case 0:
                    filter = filterLoadList.text;
                    break;
                case 1:
                    filter = filterImportList.text;
                    break;
            }

            yield return StartCoroutine(FilterListAsync(filter, tabIndex));
        }

        #region Event Handlers

        public void SelectTab(int tabIndex)
        {
            currentTab = tabIndex;
            // Only the first visit fills the list; later visits keep whatever the last fill
            // produced.
            if (!initTabs[tabIndex])
            {
                // Stopping running fills first keeps two coroutines from adding into lists at the
                // same time.
                StopAllCoroutines();
                StartCoroutine(FilterTabAsync(tabIndex));
                initTabs[tabIndex] = true;
            }
        }

        /// <summary>
        /// Handler for the filter fields; it refills whichever tab is currently selected.
        /// </summary>
        public void FilterList(string filter)
        {
            StopAllCoroutines();
            StartCoroutine(FilterListAsync(filter, currentTab));
        }

        private IEnumerator FilterListAsync(string filter, int tabIndex)
        {
            ListView currentListView = null;
            switch (tabIndex)
            {
                case 0:
                    currentListView = loadList;
                    // The load tab re-derives the mode from the source dropdown on each fill, so
                    // its Mode matches the visible source even after the import tab changed it.
                    LevelManager.Mode = sourceDropdown.value == 0
                        ? LevelManager.SourceMode.EditorCustomLevels
                        : LevelManager.SourceMode.EditorCustomLevelsFile;
                    break;
                case 1:
                    currentListView = importList;
                    LevelManager.Mode = LevelManager.SourceMode.OfficialLevels;
                    break;
            }

            // Underscores count as spaces and case is ignored: filter "my_lev" becomes "MY LEV"
            // and matches "My_Level_2", compared as "MY LEVEL 2".
            string formattedFilter = filter.Replace('_', ' ').ToUpperInvariant();

            // The list is cleared before reading levels, so a fill stopped midway leaves a partial
            // list until the next fill.
            currentListView.Clear();
            var levels = LevelManager.GetLevels();

            for (var i = 0; i < levels.Count; i++)
            {
                var level = levels[i];
                if (level.Name.Replace('_', ' ').ToUpperInvariant().Contains(formattedFilter))
                {
                    currentListView.Add(level.Name);
                }

                // Yields a frame at i = 0, 8, 16 and so on, spreading a long list over several
                // frames.
                if (i % 8 == 0)
                {
                    yield return null;
                }
            }
        }

        public void ChangeLevelSource(int source)
        {
            // Source 0 maps to custom levels in the editor store, and any other value maps to the
            // file-based store.
            LevelManager.Mode = source == 0 ?
                LevelManager.SourceMode.EditorCustomLevels :
                LevelManager.SourceMode.EditorCustomLevelsFile;
            FilterList(filterLoadList.text);
        }

        public void SelectLevelToLoad(int levelIndex, string levelName)
        {
            levelToLoad = levelName;
            // Load and remove share one condition: both need a non-empty selected name.
            removeButton.interactable = loadButton.interactable = !levelName.IsNullOrEmpty();
        }

        public void LoadLevel()
        {
            var levelToOpen = LevelManager.GetLevelByName(levelToLoad);

            ComponentSingleton<SceneLoader>.Instance.LoadNextScene("EditorMainScene", new LoadingParameters(),
                Parameters.Set("level", levelToOpen));
        }

        public void SelectLevelToImport(int levelIndex, string levelName)
        {
            levelToImport = levelName;
        }

        public void OnImportNameChange(string levelName)
        {
            newImportName = levelName;
            importButton.interactable = LevelManager.IsValidFilename(newImportName);
        }

        /// <summary>
        /// Checks the new name only against EditorCustomLevels, and asks before overwriting on a
        /// clash.
        /// </summary>
        public void ImportLevel()
        {
            if (!LevelManager.IsLevelNameExists(newImportName, LevelManager.SourceMode.EditorCustomLevels))
            {
                ConfirmImport();
            }
            else
            {
                ShowOverrideDialog();
            }
        }

        /// <summary>
        /// Returns bool so it can serve as a DialogActions entry as well as be called directly.
        /// </summary>
        private bool ConfirmImport()
        {
            var levelToOpen = LevelManager.ImportOfficialLevel(levelToImport, newImportName);
            // The imported copy is an editor custom level, so the mode is switched to match before
            // the editor scene opens.
            LevelManager.Mode = LevelManager.SourceMode.EditorCustomLevels;

            ComponentSingleton<SceneLoader>.Instance.LoadNextScene("EditorMainScene", new LoadingParameters(),
                Parameters.Set("level", levelToOpen));

            return true;
        }

        public void DeleteLevel()
        {
            dialog.Template().Show(
                "Delete Selected Level?",
                "Are you sure you want to delete " + levelToLoad,
                new DialogActions
                {
                    {"Delete", ConfirmDelete},
                    {"Cancel", Dialog.Close}
                },
                "Delete", null, null, true, null, new Color(0f, 0f, 0f, 0.75f), null);
        }

        private bool ConfirmDelete()
        {
            LevelManager.DeleteLevel(levelToLoad);
            // Refills only the load list, with its current filter, so the deleted entry
            // disappears.
            StartCoroutine(FilterListAsync(filterLoadList.text, 0));

            return true;
        }

        private void ShowOverrideDialog()
        {
            dialog.Template().Show(
                "Overwrite Existing Level?",
                "Another level with the same name already exist.",
                new DialogActions
                {
                    {"Overwrite", ConfirmImport},
                    {"Cancel", Dialog.Close}
                },
                "Overwrite", null, null, true, null, new Color(0f, 0f, 0f, 0.75f), null);
        }

        #endregion

        public void Quit()
        {
            // Removes only this additively loaded scene and leaves the editor scene beneath it.
            SceneManager.UnloadSceneAsync("EditorLoadLevelScene");
        }
    }
}
