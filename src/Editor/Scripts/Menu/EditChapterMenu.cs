/*
 * Runs the editor screen for chapters. It lists the chapters LevelManager holds for the current
 * source mode and loads a picked chapter into widgets bound to its fields. The chapter's levels
 * appear as a tree of containers, main levels and alternates, and edits are written straight into
 * the Chapter object. OnCreate wires every widget event and then starts loading the chapter list.
 * Selecting a chapter fills the tree, and the depth of the selected tree node decides what the add
 * and remove level buttons do. The ignoreEvents flag mutes edit handlers while widgets are filled
 * from the model, and ShowSaveDialog puts a save prompt in front of any action that would leave
 * unsaved edits.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using C5;
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace SOLVAZO.LevelEditor
{
    /// <summary>
    /// Dirty state has no field of its own; it is the save button's interactable flag, exposed
    /// through Unsaved.
    /// </summary>
    public class EditChapterMenu : BaseComponent
    {
        /// <summary>
        /// Objects shown only while the source dropdown is on official levels; SetOfficialMode
        /// toggles them together.
        /// </summary>
        [SerializeField] private GameObject[] officialOptions;
        [SerializeField] private Dropdown sourceDropdown;
        [SerializeField] private ListView chapterList;
        [SerializeField] private Button addChapterButton;
        [SerializeField] private Button removeChapterButton;
        [SerializeField] private Button saveChapterButton;
        [SerializeField] private Button closeButton;
        [SerializeField] private CanvasGroup levelGroup;
        [SerializeField] private CanvasGroup levelDetailGroup;
        [SerializeField] private LocalizableStringMenu chapterTitleMenu;
        [SerializeField] private TreeView levelTree;
        [SerializeField] private Button addLevelButton;
        [SerializeField] private Button removeLevelButton;
        [SerializeField] private Toggle needUnlockToggle;
        [SerializeField] private ListView levelMenu;

        [SerializeField] private Toggle playEndCutsceneToggle;
        [SerializeField] private Dropdown cutsceneDropdown;

        [SerializeField] private LocalizableStringMenu levelTitleMenu;
        [SerializeField] private LocalizableStringMenu objectiveMenu;
        [SerializeField] private LocalizableStringMenu challengeTitleMenu;
        [SerializeField] private LocalizableStringMenu challengeMenu;
        [SerializeField] private Toggle showControlsToggle;
        [SerializeField] private Toggle showMutationChartToggle;

        [SerializeField] private Dialog dialog;
        [SerializeField] private ChapterValidatorMenu chapterValidator;
        [SerializeField] private Button validationButton;
        [SerializeField] private Button fixDuplicateIdsButton;

        [SerializeField] private InputField workshopIdField;
        [SerializeField] private Button unlinkWorkshopButton;
        [SerializeField] private GameObject workshopIdContainer;

        [SerializeField] private InputField fileNameField;
        [SerializeField] private Button renameFileButton;
        [SerializeField] private Button cancelRenameButton;
        
        /// <summary>
        /// Null until a chapter is picked, and reset to null when a chapter is removed or the
        /// source mode changes.
        /// </summary>
        private Chapter selectedChapter;
        /// <summary>
        /// List index of the chapter being edited. CancelShowSaveChapter uses it to restore the
        /// selection, and RemoveChapter uses it to pick a neighbour. It is -1 after a source
        /// change.
        /// </summary>
        private int selectedChapterIndex;
        private TreeNode<TreeViewItem> selectedLevelNode;
        /// <summary>
        /// Path count of the selected tree node: 0 for a container at the root, 1 for a main level,
        /// 2 for an alternate, and -1 when nothing is selected.
        /// </summary>
        private int selectedNodeDepth = -1;

        /// <summary>
        /// Set while widgets are filled from the model, so their change handlers neither write back
        /// nor mark the chapter unsaved.
        /// </summary>
        private bool ignoreEvents;
        /// <summary>
        /// Set during a rename so the list selection change it causes does not reload the chapter
        /// through SelectChapter.
        /// </summary>
        private bool ignoreReload;

        /// <summary>
        /// Tells UpdateLevelMenu to rebuild its candidate list. It is set whenever the chapter or
        /// its set of levels changes.
        /// </summary>
        private bool reloadLevelMenu = true;
        /// <summary>
        /// Pending file name typed in fileNameField, compared against the chapter's current Name.
        /// </summary>
        private string tempFileName;

        /// <summary>
        /// Turning the save button on and marking unsaved are the same operation, so anything that
        /// enables the button also makes ShowSaveDialog prompt.
        /// </summary>
        private bool Unsaved
        {
            get => saveChapterButton.interactable;
            set => saveChapterButton.interactable = value;
        }

        protected override void OnCreate()
        {
            LevelManager.Mode = LevelManager.SourceMode.EditorCustomLevels;


            validationButton.gameObject.SetActive(false);
            fixDuplicateIdsButton.gameObject.SetActive(false);
            levelGroup.alpha = 0;
            levelDetailGroup.alpha = 0;
            sourceDropdown.onValueChanged.RemoveAllListeners();
            sourceDropdown.onValueChanged.AddListener(ChangeChapterSource);
            // The source listener is attached first. So for dev users, setting value to 1 runs
            // ChangeChapterSource, and with no chapter selected it switches straight to official
            // levels. Other users stay on custom levels (index 0) and cannot change it.
            if (UserManager.IsUserDev)
            {
                sourceDropdown.value = 1;
                sourceDropdown.interactable = true;
            }
            else
            {
                sourceDropdown.value = 0;
                sourceDropdown.interactable = false;
            }

            chapterList.OnSelect.RemoveAllListeners();
            // Picking another chapter goes through the save prompt first, so unsaved edits are
            // saved or dropped before SelectChapter swaps the model.
            chapterList.OnSelect.AddListener((index, item) => ShowSaveDialog(() => { SelectChapter(index); }));
            if (chapterList.GetItemsCount() > 0)
            {
                chapterList.DeselectCurrent();
            }

            addChapterButton.onClick.RemoveAllListeners();
            addChapterButton.onClick.AddListener(AddChapter);
            removeChapterButton.onClick.RemoveAllListeners();
            removeChapterButton.onClick.AddListener(ShowRemoveDialog);
            saveChapterButton.onClick.RemoveAllListeners();
            saveChapterButton.onClick.AddListener(() => SaveCurrentChapter());
            Unsaved = false;
            closeButton.onClick.RemoveAllListeners();
            closeButton.onClick.AddListener(() => ShowSaveDialog(Quit));

            levelTree.NodeSelected.RemoveAllListeners();
            levelTree.NodeSelected.AddListener(SelectLevel);
            levelTree.NodeDeselected.AddListener(DeselectCurrentLevel);
            addLevelButton.onClick.RemoveAllListeners();
            addLevelButton.onClick.AddListener(OpenLevelMenu);
            removeLevelButton.onClick.RemoveAllListeners();
            removeLevelButton.onClick.AddListener(RemoveLevel);

            needUnlockToggle.onValueChanged.RemoveAllListeners();
            needUnlockToggle.onValueChanged.AddListener(SetNeedUnlock);

            levelMenu.OnSelectString.RemoveAllListeners();
            levelMenu.OnSelectString.AddListener(AddLevel);

            playEndCutsceneToggle.onValueChanged.RemoveAllListeners();
            playEndCutsceneToggle.onValueChanged.AddListener(SetPlayEndCutscene);
            // Options are level names. SetCutscene and SelectChapter map between options and
            // levels by comparing this text.
            List<Dropdown.OptionData> cutsceneData = LevelManager.GetLevels()
                .Select((Level level) => new Dropdown.OptionData(level.Name)).ToList();
            cutsceneDropdown.AddOptions(cutsceneData);
            cutsceneDropdown.onValueChanged.RemoveAllListeners();
            cutsceneDropdown.onValueChanged.AddListener(SetCutscene);

            validationButton.onClick.RemoveAllListeners();
            validationButton.onClick.AddListener(ShowChapterErrors);
            fixDuplicateIdsButton.onClick.RemoveAllListeners();
            fixDuplicateIdsButton.onClick.AddListener(FixDuplicateLevelIds);

            workshopIdField.interactable = false;
            unlinkWorkshopButton.onClick.RemoveAllListeners();
            unlinkWorkshopButton.onClick.AddListener(ShowWorkshopDialog);

            renameFileButton.onClick.RemoveAllListeners();
            renameFileButton.onClick.AddListener(RenameChapter);
            cancelRenameButton.onClick.RemoveAllListeners();
            cancelRenameButton.onClick.AddListener(CancelRenameChapter);

            fileNameField.onValueChanged.RemoveAllListeners();
            fileNameField.onValueChanged.AddListener(UpdateTempFileName);
            // Loading runs last, after every handler is wired, because chapter selection depends
            // on the OnSelect listener.
            LoadChapterList();

        }


        /// <summary>
        /// Rename and cancel are offered only while the typed name differs from the chapter's name,
        /// e.g. "Intro" typed over "Intro" keeps both disabled.
        /// </summary>
        private void UpdateTempFileName(string tempName)
        {
            tempFileName = tempName;
            bool changed = selectedChapter.Name != tempName;
            cancelRenameButton.gameObject.SetActive(changed);
            renameFileButton.interactable = changed;
        }

        private void CancelRenameChapter()
        {
            fileNameField.text = selectedChapter.Name;
            cancelRenameButton.gameObject.SetActive(false);
            renameFileButton.interactable = false;
        }

        /// <summary>
        /// Refuses invalid names and names already used in the current mode, showing a dialog in
        /// either case. Only a new, valid name reaches ConfirmRename.
        /// </summary>
        private void RenameChapter()
        {
            if (!FileHelper.IsFileNameValid(tempFileName))
            {
                ShowInvalidDialog();
                return;
            }
            if (LevelManager.IsChapterNameExists(tempFileName, LevelManager.Mode))
            {
                ShowOverrideDialog();
                return;
            }

            ConfirmRename();

        }

        /// <summary>
        /// On success, the list entry is renamed in place and reselected by its new name.
        /// ignoreReload stays on while SelectedIndex is reassigned, so SelectChapter returns early
        /// instead of reloading the chapter.
        /// </summary>
        private void ConfirmRename()
        {
            if (LevelManager.ChapterIndex.RemameChapter(selectedChapter, tempFileName))
            {
                ignoreReload = true;
                // The entry is overwritten at the selected index before UpdateItems redraws the
                // list.
                chapterList.DataSource[chapterList.SelectedIndex] = tempFileName;
                chapterList.UpdateItems();
                chapterList.SelectedIndex = chapterList.DataSource.IndexOf(tempFileName);
                renameFileButton.interactable = false;
                cancelRenameButton.gameObject.SetActive(false);
                ignoreReload = false;
            }
        }

        private void ShowOverrideDialog()
        {

            // One-button notice; its action only closes the dialog.
            dialog.Template().Show("Name Already Used",
                    "A chapter with this already exists.",
                    new DialogActions {{"Ok", Dialog.Close}},
                    "Ok", null, null, true, null, new Color(0f, 0f, 0f, 0.75f), null);
        }

        private void ShowInvalidDialog()
        {

            dialog
                .Template().Show("Invalid File Name",
                    "The file name entered is not valid.",
                    new DialogActions {{"Ok", Dialog.Close}},
                    "Overwrite", null, null, true, null, new Color(0f, 0f, 0f, 0.75f), null);
        }

        private void ShowWorkshopDialog()
        {
            dialog
                .Template().Show("Unlink " +
                                 selectedChapter.Name + " from Steam Workshop?",
                    "You are about to unlink this chapter from the Steam Workshop. If the Workshop item still exist, you will not be able to update it after the unlink is done and the chapter saved.",
                    new DialogActions {{"Unlink", UnlinkWorkshop}, {"Cancel", Dialog.Close}},
                    "Delete", null, null, true, null, new Color(0f, 0f, 0f, 0.75f), null);
        }

        /// <summary>
        /// Clears the workshop link only in memory; it is persisted when the chapter is saved.
        /// Returning true lets the dialog close.
        /// </summary>
        private bool UnlinkWorkshop()
        {
            selectedChapter.Published = false;
            selectedChapter.SteamWorkshopId = 0;
            unlinkWorkshopButton.interactable = false;
            workshopIdField.text = "";
            Unsaved = true;
            return true;
        }

        private void ShowChapterErrors()
        {
            if (!ValidateChapter())
            {
                chapterValidator.Show();
            }
        }

        /// <summary>
        /// The validation button is visible only while the chapter is invalid. The duplicate-fix
        /// button is shown only when the error codes include duplicate level identifiers.
        /// </summary>
        private bool ValidateChapter()
        {
            bool valid = chapterValidator.Validate(selectedChapter, false);
            validationButton.gameObject.SetActive(!valid);
            if (!valid)
            {
                bool duplicatedIdError = chapterValidator.ErrorCodes.Contains(ChapterValidator.ErrorCode.DuplicateLevelIdentifiers);
                fixDuplicateIdsButton.gameObject.SetActive(duplicatedIdError);
            }
            else
            {
                fixDuplicateIdsButton.gameObject.SetActive(false);
            }

            return valid;
        }

        /// <summary>
        /// Revalidates afterwards so both error buttons reflect the repaired chapter, and marks it
        /// unsaved so the fix can be saved.
        /// </summary>
        private void FixDuplicateLevelIds()
        {
            selectedChapter.FixDuplicatedLevelIdentifiers();
            ValidateChapter();
            Unsaved = true;
        }

        /// <summary>
        /// The level picker starts hidden; OpenLevelMenu shows it and AddLevel hides it again.
        /// </summary>
        private void Start()
        {
            levelMenu.gameObject.SetActive(false);
        }

        /// <summary>
        /// Loads the chapter named at the list index and fills every chapter-level widget from it.
        /// The true argument is passed as is.
        /// </summary>
        private void SelectChapter(int index)
        {
            if (ignoreReload) return;
            
            // The toggles and dropdown set below would otherwise fire their handlers and mark the
            // freshly loaded chapter unsaved.
            ignoreEvents = true;
            DeselectCurrentLevel(null);
            string chapterName = chapterList.DataSource[index];
            selectedChapterIndex = index;
            selectedChapter = LevelManager.GetChapterByName(chapterName, true);
            if (selectedChapter == null)
            {
                Debug.LogError("Selected Chapter is null");
                return;
            }

            levelGroup.alpha = 1;
            levelDetailGroup.alpha = 0;

            // Bound by reference, so title edits land directly in the chapter, and OnLocChanged
            // marks them unsaved.
            chapterTitleMenu.Bind(ref selectedChapter.Title, OnLocChanged);
            selectedLevelNode = null;
            needUnlockToggle.isOn = selectedChapter.NeedUnlock;

            playEndCutsceneToggle.isOn = selectedChapter.PlayEndCutscene;
            // The dropdown is matched by level name. If no option matches, it keeps whatever value
            // it had.
            if (selectedChapter.EndCutscene != null)
            {
                Level endCutsceneLevel = LevelManager.GetLevelById(selectedChapter.EndCutscene.LevelId);
                if (endCutsceneLevel != null)
                {
                    for (int i = 0; i < cutsceneDropdown.options.Count; i++)
                    {
                        if (cutsceneDropdown.options[i].text == endCutsceneLevel.Name)
                        {
                            cutsceneDropdown.value = i;
                            break;
                        }
                    }
                }
            }

            // A different chapter uses different levels, so the candidate list must be rebuilt on
            // the next OpenLevelMenu.
            reloadLevelMenu = true;
            LoadLevelList();
            ignoreEvents = false;
            // Runs after ignoreEvents is cleared; it only adjusts the visibility of the error
            // buttons.
            ValidateChapter();
            workshopIdContainer.SetActive(selectedChapter.Published);
            workshopIdField.text = selectedChapter.SteamWorkshopId.ToString();
            // Resets both the field and tempFileName. The equal names leave the rename controls
            // disabled, as the next lines state explicitly.
            fileNameField.text = tempFileName = selectedChapter.Name;
            cancelRenameButton.gameObject.SetActive(false);
            renameFileButton.interactable = false;
        }

        /// <summary>
        /// The cutscene choice can be edited only while the end cutscene is enabled.
        /// </summary>
        private void SetPlayEndCutscene(bool play)
        {
            if (ignoreEvents) return;

            selectedChapter.PlayEndCutscene = play;
            cutsceneDropdown.interactable = play;
            Unsaved = true;
        }

        private void SetNeedUnlock(bool unlock)
        {
            if (ignoreEvents) return;

            selectedChapter.NeedUnlock = unlock;
            Unsaved = true;
        }

        /// <summary>
        /// The option text is resolved back to a level, and a new ChapterLevel with that level's Id
        /// becomes the end cutscene.
        /// </summary>
        private void SetCutscene(int levelIndex)
        {
            if (ignoreEvents) return;

            Level level = LevelManager.GetLevelByName(cutsceneDropdown.options[levelIndex].text);
            selectedChapter.EndCutscene = new ChapterLevel(level.Id);
            Unsaved = true;
        }

        /// <summary>
        /// Switching source would drop the current chapter, so it waits for the save prompt.
        /// </summary>
        private void ChangeChapterSource(int index)
        {
            ShowSaveDialog(() => ApplyChapterSource(index));
        }

        /// <summary>
        /// Index 1 selects official levels and index 0 custom editor levels; any other index leaves
        /// the mode unchanged. Selection, cutscene options and the chapter list are rebuilt only
        /// when the mode actually changed.
        /// </summary>
        private void ApplyChapterSource(int index)
        {
            LevelManager.SourceMode mode = LevelManager.Mode;
            if (index == 1)
            {
                LevelManager.Mode = LevelManager.SourceMode.OfficialLevels;
                SetOfficialMode(true);
            }
            else if (index == 0)
            {
                LevelManager.Mode = LevelManager.SourceMode.EditorCustomLevels;
                SetOfficialMode(false);
            }

            if (mode != LevelManager.Mode)
            {
                levelGroup.alpha = 0;
                selectedChapterIndex = -1;
                selectedChapter = null;
                UpdateCutsceneMenu();
                DeselectCurrentLevel(null);
                LoadChapterList();
            }
        }

        private void SetOfficialMode(bool vis)
        {
            foreach (GameObject officialOption in officialOptions)
            {
                officialOption.SetActive(vis);
            }
        }

        /// <summary>
        /// Stops any load in progress before starting a new one; otherwise two loaders would
        /// interleave their Add calls into the same cleared list.
        /// </summary>
        public void LoadChapterList()
        {
            StopAllCoroutines();
            StartCoroutine(LoadChapterAsync());
        }

        /// <summary>
        /// Waits one frame, clears the list, then adds names while yielding after indices 0, 8, 16
        /// and so on. With 20 chapters, chapter 0 is added alone, then 1–8, 9–16 and 17–19 each in
        /// later frames.
        /// </summary>
        private IEnumerator LoadChapterAsync()
        {
            yield return null;
            chapterList.Clear();
            HashedArrayList<Chapter> chapters = LevelManager.GetChapters();
            for (int i = 0; i < chapters.Count; i++)
            {
                Chapter chapter = chapters[i];
                chapterList.Add(chapter.Name);
                if (i % 8 == 0)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// The list gets the returned chapter's Name, which is what later lookups by name use.
        /// </summary>
        private void AddChapter()
        {
            Chapter chapter = LevelManager.CreateChapter("New Chapter");
            chapterList.Add(chapter.Name);
        }

        /// <summary>
        /// Does nothing without a selected chapter; the actual delete runs from the dialog's Delete
        /// action.
        /// </summary>
        private void ShowRemoveDialog()
        {
            if (selectedChapter == null) return;
            dialog.Template().Show("Delete " +
                                   selectedChapter.Name + "?",
                "If you delete a published chapter, you will not be able to update the published chapter. Are you sure you want to delete it?",
                new DialogActions {{"Delete", RemoveChapter}, {"Cancel", Dialog.Close}},
                "Delete", null, null, true, null, new Color(0f, 0f, 0f, 0.75f), null);
        }

        /// <summary>
        /// Runs the action at once when nothing is unsaved or no chapter is selected. Otherwise it
        /// asks: Save saves and then continues, Don't Save clears the flag and continues, and
        /// Cancel keeps the current chapter.
        /// </summary>
        private void ShowSaveDialog(System.Action onSaved)
        {
            if (!Unsaved || selectedChapter == null)
            {
                onSaved?.Invoke();
            }
            else
            {
                dialog.Template().Show(
                    "Save " + selectedChapter.Name + "?",
                    "You have unsaved data. Do you want to save?",
                    new DialogActions
                        {{"Save", () => SaveCurrentChapter(onSaved)}, {"Don't Save", () => DontSaveCurrentChapter(onSaved)}, {"Cancel", CancelShowSaveChapter}},
                    "Delete", null, null, true, null, new Color(0f, 0f, 0f, 0.75f), null);
            }
        }

        /// <summary>
        /// Deletes the selected chapter, hides the level panels and clears the tree selection.
        /// Returning true lets the dialog close.
        /// </summary>
        private bool RemoveChapter()
        {
            if (ignoreEvents)
            {
                return false;
            }

            if (selectedChapter != null)
            {
                LevelManager.RemoveChapter(selectedChapter);
                chapterList.Remove(selectedChapter.Name);
                selectedChapter = null;
                // Selects the previous entry: removing the chapter at index 3 selects index 2.
                // That goes through OnSelect and ShowSaveDialog, which runs SelectChapter at once
                // because selectedChapter is now null.
                int newIndex = selectedChapterIndex - 1;
                chapterList.Select(newIndex);
            }

            levelGroup.alpha = 0;
            levelDetailGroup.alpha = 0;
            levelTree.DeselectCurrent();
            Dialog.Close();
            return true;
        }


        /// <summary>
        /// Rebuilds the tree from the chapter: containers at the root, their main levels as
        /// children, and an alternate as the child of its main level. Child lists are created only
        /// when needed, and the additions are batched between BeginUpdate and EndUpdate.
        /// </summary>
        public void LoadLevelList()
        {
            levelTree.Nodes.Clear();
            levelTree.Refresh();
            levelTree.Nodes.BeginUpdate();
            foreach (ChapterLevelContainer container in selectedChapter.LevelContainers)
            {
                TreeNode<TreeViewItem> node = CreateContainerNode(container);
                levelTree.Nodes.Add(node);
                for (int i = 0; i < container.Levels.Count; i++)
                {
                    if (node.Nodes == null)
                    {
                        node.Nodes = new ObservableList<TreeNode<TreeViewItem>>();
                    }

                    ChapterLevel lvl = container.Levels[i];
                    TreeNode<TreeViewItem> mainLevelNode = CreateLevelNode(lvl);
                    node.Nodes.Add(mainLevelNode);

                    if (lvl.AlternateLevel != null)
                    {
                        if (mainLevelNode.Nodes == null)
                        {
                            mainLevelNode.Nodes = new ObservableList<TreeNode<TreeViewItem>>();
                        }
                        
                        TreeNode<TreeViewItem> altLevelNode = CreateLevelNode(lvl.AlternateLevel);
                        mainLevelNode.Nodes.Add(altLevelNode);
                    }
                }
            }
            
            levelTree.Nodes.EndUpdate();
        }

        /// <summary>
        /// The label uses the current root count plus one, so the node must be created before it is
        /// added. Containers are numbered "Level 1" to "Level n" in order.
        /// </summary>
        private TreeNode<TreeViewItem> CreateContainerNode(ChapterLevelContainer container)
        {
            TreeNode<TreeViewItem> node = new TreeNode<TreeViewItem>(
                new TreeViewItem("Level " + (levelTree.Nodes.Count + 1))
                {
                    Data = container
                });
            
            return node;
        }

        /// <summary>
        /// A level id with no matching level is shown as a placeholder label instead of failing.
        /// </summary>
        private TreeNode<TreeViewItem> CreateLevelNode(ChapterLevel chapterLevel)
        {
            Level level = LevelManager.GetLevelById(chapterLevel.LevelId);
            TreeNode<TreeViewItem> node = new TreeNode<TreeViewItem>(
                new TreeViewItem(level == null ? "<missing level>": level.Name)
                {
                    Data = chapterLevel
                });
            
            return node;
        }

        /// <summary>
        /// Records the node and its depth. A container shows the detail panel and binds its four
        /// strings. Toggle listeners are removed before isOn is set and re-added afterwards, so
        /// loading a value does not write it back. Any other node hides the panel.
        /// </summary>
        private void SelectLevel(TreeNode<TreeViewItem> node)
        {
            ignoreEvents = true;
            selectedLevelNode = node;
            selectedNodeDepth = selectedLevelNode.Path.Count;

            ChapterLevelContainer container = selectedLevelNode.Item.Data as ChapterLevelContainer;
            if (container != null)
            {
                levelDetailGroup.alpha = 1;
                levelTitleMenu.Bind(ref container.Title, OnLocChanged);
                objectiveMenu.Bind(ref container.Objective, OnLocChanged);
                challengeTitleMenu.Bind(ref container.ChallengeTitle, OnLocChanged);
                challengeMenu.Bind(ref container.Challenge, OnLocChanged);
                showControlsToggle.onValueChanged.RemoveAllListeners();
                showControlsToggle.isOn = container.ShowControls;
                showControlsToggle.onValueChanged.AddListener(SetShowControl);
                showMutationChartToggle.onValueChanged.RemoveAllListeners();
                showMutationChartToggle.isOn = container.ShowMutationChart;
                showMutationChartToggle.onValueChanged.AddListener(SetShowMutationChart);
            }
            else
            {
                levelDetailGroup.alpha = 0;
                // Only the level title menu is unbound here; the other three stay bound to the
                // last container.
                levelTitleMenu.Unbind();
            }

            ignoreEvents = false;
        }

        private void OnLocChanged()
        {
            if (ignoreEvents) return;

            Unsaved = true;
        }

        /// <summary>
        /// Writes to the selected node only if it holds a container, but marks unsaved in either
        /// case.
        /// </summary>
        private void SetShowControl(bool show)
        {
            if (ignoreEvents) return;

            ChapterLevelContainer container = selectedLevelNode.Item.Data as ChapterLevelContainer;
            if (container != null)
            {
                container.ShowControls = show;
            }

            Unsaved = true;
        }

        /// <summary>
        /// Same pattern as SetShowControl, for the mutation chart flag.
        /// </summary>
        private void SetShowMutationChart(bool show)
        {
            if (ignoreEvents) return;
            
            ChapterLevelContainer container = selectedLevelNode.Item.Data as ChapterLevelContainer;
            if (container != null)
            {
                container.ShowMutationChart = show;
            }

            Unsaved = true;
        }

        /// <summary>
        /// The node argument is ignored; the signature matches NodeDeselected, and other callers
        /// pass null.
        /// </summary>
        private void DeselectCurrentLevel(TreeNode<TreeViewItem> node)
        {
            levelDetailGroup.alpha = 0;
            selectedLevelNode = null;
            selectedNodeDepth = -1;
        }

        /// <summary>
        /// Behaviour depends on selectedNodeDepth. With nothing selected, a new empty container is
        /// added directly. A container, or a main level that has no alternate yet, opens the level
        /// picker. An alternate, or a main level that already has one, does nothing.
        /// </summary>
        private void OpenLevelMenu()
        {
            if (selectedNodeDepth > 1)
            {
                return;
            }

            if (selectedNodeDepth < 0)
            {
                AddLevel(0, "");
                return;
            }

            if (selectedNodeDepth == 0 || (selectedNodeDepth == 1 && (selectedLevelNode.Nodes == null || selectedLevelNode.Nodes.Count == 0)))
            {
                UpdateLevelMenu();
                levelMenu.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Lists only levels whose ids the chapter does not use yet. The result is cached until
        /// reloadLevelMenu is set again.
        /// </summary>
        private void UpdateLevelMenu()
        {
            if (reloadLevelMenu)
            {
                levelMenu.Clear();
                C5.HashSet<ulong> chapterLevelUsed = selectedChapter.GetAllLevelIds();
                foreach (KeyValuePair<ulong, Level> valuePair in LevelManager.GetLevelCollection())
                {
                    if (!chapterLevelUsed.Contains(valuePair.Key))
                    {
                        levelMenu.Add(valuePair.Value.Name);
                    }
                }

                reloadLevelMenu = false;
            }
        }

        /// <summary>
        /// Rebuilds the cutscene options from the level collection of the current mode after a
        /// source switch.
        /// </summary>
        private void UpdateCutsceneMenu()
        {
            cutsceneDropdown.ClearOptions();
            foreach (KeyValuePair<ulong, Level> valuePair in LevelManager.GetLevelCollection())
            {
                cutsceneDropdown.options.Add(new Dropdown.OptionData(valuePair.Value.Name));
            }
        }

        /// <summary>
        /// With no selection, it creates a new container whose label counts the node just added:
        /// with 2 containers, the new one becomes "Level 3". Otherwise it resolves levelName to a
        /// level and adds it under the selected node.
        /// </summary>
        private void AddLevel(int index, string levelName)
        {
            if (selectedLevelNode == null)
            {
                TreeViewItem item = new TreeViewItem(levelName);
                TreeNode<TreeViewItem> node = new TreeNode<TreeViewItem>(item);
                ChapterLevelContainer container = selectedChapter.AddLevelContainer();
                item.Data = container;
                levelTree.Nodes.Add(node);
                item.Name = "Level " + levelTree.Nodes.Count;
            }
            else
            {
                TreeViewItem item = new TreeViewItem(levelName);
                TreeNode<TreeViewItem> node = new TreeNode<TreeViewItem>(item);
                // levelName comes from the picker, which lists only existing levels, so the lookup
                // by name is expected to succeed.
                ChapterLevel chapterLevel = new ChapterLevel(LevelManager.GetLevelByName(levelName).Id);
                switch (selectedNodeDepth)
                {
                    case 0: //selected a level container, add to it
                        ChapterLevelContainer container = (ChapterLevelContainer) selectedLevelNode.Item.Data;
                        selectedChapter.AddLevelToContainer(container, chapterLevel);
                        break;

                    // The alternate shares the main level's Container, so RemoveLevel can later
                    // remove it from that container.
                    case 1: //selected a main level, add it as alternate
                        ChapterLevel mainLevel = (ChapterLevel) selectedLevelNode.Item.Data;
                        chapterLevel.IsAlternate = true;
                        chapterLevel.Container = mainLevel.Container;
                        mainLevel.AlternateLevel = chapterLevel;
                        break;
                }

                item.Data = chapterLevel;
                if (selectedLevelNode.Nodes == null)
                {
                    selectedLevelNode.Nodes = new ObservableList<TreeNode<TreeViewItem>>();
                }

                // The new node goes under the selected one, which is expanded so the addition is
                // visible.
                selectedLevelNode.Nodes.Add(node);
                selectedLevelNode.IsExpanded = true;
            }

            levelMenu.gameObject.SetActive(false);
            reloadLevelMenu = true;
            Unsaved = true;
        }

        /// <summary>
        /// Saves, clears the dirty flag, revalidates, then continues with the pending action.
        /// Returning true closes the dialog.
        /// </summary>
        private bool SaveCurrentChapter(System.Action onSaved = null)
        {
            LevelManager.SaveChapter(selectedChapter);
            Unsaved = false;
            ValidateChapter();
            onSaved?.Invoke();
            
            return true; //close dialog
        }

        /// <summary>
        /// Clears the dirty flag without saving, so the pending action proceeds without another
        /// prompt.
        /// </summary>
        private bool DontSaveCurrentChapter(System.Action onSaved = null)
        {
            Unsaved = false;
            Dialog.Close();
            onSaved?.Invoke();
            return true;
        }

        /// <summary>
        /// Restores the list selection to the chapter still being edited. Unsaved is false while
        /// SelectedIndex is reassigned, so any resulting OnSelect runs without prompting again; the
        /// flag is then set back so the edits still count as unsaved.
        /// </summary>
        private bool CancelShowSaveChapter()
        {
            Dialog.Close();
            Unsaved = false;
            chapterList.SelectedIndex = selectedChapterIndex;
            Unsaved = true;
            return true;
        }

        /// <summary>
        /// Detaches the selected node, then updates the model to match.
        /// </summary>
        private void RemoveLevel()
        {
            if (ignoreEvents || selectedLevelNode == null) return;
            selectedLevelNode.Parent.Nodes.Remove(selectedLevelNode);
            
            // Removing a container renumbers the remaining roots, e.g. removing "Level 2" of three
            // turns the old "Level 3" into "Level 2".
            if(selectedLevelNode.Item.Data is ChapterLevelContainer)
            {
                ChapterLevelContainer container = (ChapterLevelContainer) selectedLevelNode.Item.Data;
                selectedChapter.RemoveLevelContainer(container);
                if (levelTree.GetItemsCount() == 0)
                {
                    levelTree.Clear();
                    levelTree.Refresh();
                }

                for (int i = 0; i < levelTree.Nodes.Count; i++)
                {
                    TreeNode<TreeViewItem> levelTreeNode = levelTree.Nodes[i];
                    levelTreeNode.Item.Name = "Level " + (i + 1);
                }
            }
            else if (selectedLevelNode.Item.Data is ChapterLevel)
            {
                ChapterLevel chapterLevel = (ChapterLevel) selectedLevelNode.Item.Data;
                // An alternate is also detached from its main level, which is the parent node in
                // the tree.
                if (chapterLevel.IsAlternate)
                {
                    TreeNode<TreeViewItem> parent = selectedLevelNode.Parent;
                    ChapterLevel parentChapter = (ChapterLevel) parent.Item.Data;
                    parentChapter.AlternateLevel = null;
                }
                
                // Both main levels and alternates are removed through the Container they point to.
                selectedChapter.RemoveLevelFromContainer(chapterLevel.Container, chapterLevel);
            }
            
            selectedLevelNode = null;
            selectedNodeDepth = -1;

            // Freed levels become candidates again, so the picker must be rebuilt.
            reloadLevelMenu = true;
            Unsaved = true;
        }

        /// <summary>
        /// Reached from the close button after the save prompt; it unloads this editor scene.
        /// </summary>
        public void Quit()
        {
            SceneManager.UnloadSceneAsync("EditorEditChapterScene");
        }
    }
}
