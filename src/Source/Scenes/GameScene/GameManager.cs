/*
 * Runs one level of the game scene: on awake it reads the scene parameters, loads the level and
 * pauses on the objective screen when needed. It then routes the win, lose and complete events
 * from EndGameCondition into end-of-level stats, progression saves and the next scene load. Pause
 * state lives in GameConf.Paused and is only changed through Pause. Once StartEndLevelMenu sets
 * GameEnding, later pause requests and pause notifications are ignored. Scene changes go through
 * SceneLoader with a Parameters set, which the next GameScene reads back in OnAwake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Framework.Inputs;
using PathologicalGames;
using UnityEngine;

public class GameManager : LevelLoaderManager
{
    public static GameManager Instance { get; private set; }

    public GameObject LevelContent;

    public Rotorz.Tile.TileSystem GameplayTiles { get; private set; }

    /// <summary>
    /// Backed by GameConf.Paused, so other code reading GameConf sees the same flag; writing it
    /// directly skips the timer, time scale and notification work done in Pause.
    /// </summary>
    public bool Paused
    {
        get { return GameConf.Paused; }
        private set { GameConf.Paused = value; }
    }

    /// <summary>
    /// True only while Load runs its objective Pause(true), so OnChangePause handlers can tell that
    /// pause from one the player asked for.
    /// </summary>
    public bool StartupPause { get; private set; }
    public static Action<bool> OnChangePause;
    public static Action OnCutsceneStart;
    public static Action OnCutsceneStop;

    public Timer LevelTimer;

    [NonSerialized] public bool GameEnding;

    [NonSerialized, InspectorButton("OnWinLevel")]
    public bool CallWinLevel;

    [NonSerialized, InspectorButton("OnLoseLevel")]
    public bool CallLoseLevel;

    /// <summary>
    /// Set when the level opens paused on its objective; it blocks focus-based pausing until the
    /// next unpause clears it.
    /// </summary>
    private bool objectivePause;
    /// <summary>
    /// Remembers whether the game was already paused when focus was lost, so regaining focus does
    /// not unpause a game the player paused.
    /// </summary>
    private bool pausedOnFocus;

    /// <summary>
    /// EndGameParam is a value type (it is used as EndGameParam?), so handing it to Parameters or
    /// returning it passes a copy of the stats.
    /// </summary>
    public EndGameParam EndParam;

    private bool copyEndParam; // use EndParam instead of computing stats in next called scene.

    public CharacterSelectionManager CharacterSelection;

    [SerializeField, InputContextChooser]
    private string cutsceneInputs;

    [SerializeField]
    private InputContextChooser inputChooser;

    /// <summary>
    /// Read from the "retry" scene parameter; a retried level skips the startup objective pause.
    /// </summary>
    private bool retry;

    protected override void OnAwake()
    {
        base.OnAwake();

        // The end-of-level scene is loaded additively next to this one in Play mode, so
        // EndGameMenu can be shown later without a scene change.
        if (Execution.SceneMode == Execution.Mode.Play)
            SceneLoader.Instance.LoadSceneAdditive("EndLevelScene", true);

        // Register to end conditions events.
        EndGameCondition.OnWinLevel      += OnWinLevel;
        EndGameCondition.OnLoseLevel     += OnLoseLevel;
        EndGameCondition.OnCompleteLevel += OnCompleteLevel;

        
        // Inputs and the level timer wait for the loading screen fade, so nothing counts or reacts
        // while the level is still hidden.
        LoadingScreen.OnFadeOver += ActivateInputs;
        LoadingScreen.OnFadeOver += StartLevelTimer;

        //initial disable to prevent inputs during load
        if (InputManager.Instance.CurrentContext != null)
        {
            InputManager.Instance.CurrentContext.IsActive = false;
        }
        
        
        // Reserves room for 2000 tweeners and 100 sequences in DOTween.
        DOTween.SetTweensCapacity(2000, 100);
        Instance = this;

        GameEnding = false;
        // Stats and flags are reset before any scene parameter can overwrite them, for example
        // EndParam from "stats".
        ResetLevelStates();

        GamePoolManager.CreateInstance();
        GameSoundManager.CreateInstance();
        TimeManager.Instance.ForceTimeScale(1);

        var param = SceneLoader.Instance.CurrentSceneParams;

        // Each key is optional; a missing key leaves the LevelManager static value from the
        // previous scene in place.
        if (!param.IsEmpty)
        {
            if (param.ContainsKey("source_mode"))
            {
                LevelManager.Mode = param.GetValue<LevelManager.SourceMode>("source_mode");
            }

            if (param.ContainsKey("chapter"))
            {
                LevelManager.CurrentChapter = param.GetValue<Chapter>("chapter");
            }

            if (param.ContainsKey("level"))
            {
                LevelManager.CurrentLevel = param.GetValue<Level>("level");
            }

            if (param.ContainsKey("retry"))
            {
                retry = param.GetValue<bool>("retry");
            }
            if (param.ContainsKey("stats"))
            {
                EndParam = param.GetValue<EndGameParam>("stats");
                // Marks EndParam as carried over, so SetEndGameParam keeps these stats instead of
                // recomputing them for this level.
                copyEndParam = true;
            }
        }

        // If the level already preloaded as "next" is the one now being played, it is promoted to
        // the current slot rather than loaded again.
        if (LevelPreloader.IsNextLevel(LevelManager.CurrentLevel))
        {
            LevelPreloader.MoveNextLevelToCurrent();
        }

        Load(LevelManager.CurrentLevel);
    }

    /// <summary>
    /// Starts the timer when the fade ends, then pauses it straight away if Load already paused the
    /// game for the objective screen.
    /// </summary>
    private void StartLevelTimer()
    {
        LevelTimer.Start();
        LevelTimer.Pause(Paused);
    }

    public void Start()
    {
        if (Execution.SceneMode == Execution.Mode.Play)
        {
            LevelPreloader.PreloadCurrentLevelAsync(LevelManager.CurrentLevel, true, true, CurrentLevelPreloaded);
        }

        if (InCutscene())
        {
            // Force is needed because InCutscene is already true for a cutscene level, so the
            // unforced call would skip the setup.
            StartCutscene(true, false);
        }

        EscapeManager.Instance.RegisterEscape(TogglePause);
    }

    /// <summary>
    /// Turns off the input chooser, switches to the cutscene input context, marks the level as a
    /// cutscene and starts the cutscene HUD; without force it does nothing if a cutscene is already
    /// running.
    /// </summary>
    public void StartCutscene(bool force, bool animateHud)
    {
        if (force || !InCutscene())
        {
            inputChooser.enabled = false;
            InputManager.Instance.SetCurrentContext(cutsceneInputs);
            LevelSettings.Instance.LevelType = LevelType.Cutscene;
            CameraManager.Instance.Zoom.Min = 0.5f;
            StartCoroutine(CutsceneHud.Instance.StartCutscene(animateHud));
            if (OnCutsceneStart != null)
                OnCutsceneStart();
        }
    }

    /// <summary>
    /// Reverses StartCutscene: restores the input chooser and active inputs and sets the level type
    /// back to Normal; does nothing if no cutscene is running.
    /// </summary>
    public void StopCutscene(bool animateHud)
    {
        if (InCutscene())
        {
            inputChooser.enabled = true;
            ActivateInputs();
            LevelSettings.Instance.LevelType = LevelType.Normal;
            CutsceneHud.Instance.StopCutscene(animateHud);
            if (OnCutsceneStop != null)
                OnCutsceneStop();
        }
    }

    public void OnApplicationFocus(bool focus)
    {
        // Focus changes are ignored when the game runs in background, after the level is finished
        // or ending, and during the objective pause.
        if (!GameSettings.Current.RunInBackground && !GameConf.LevelFinished && !GameEnding && !objectivePause)
        {
            if (!focus)
            {
                // Only the first focus loss records the state; for example a manual pause gives
                // true here, and it stays true on later focus losses.
                if (!pausedOnFocus)
                    pausedOnFocus = Paused;

                Pause(true);
            }
            else
            {
                // Resumes only if the game was running before focus was lost; a manual pause
                // survives alt-tab until the player unpauses, which clears pausedOnFocus.
                if (!pausedOnFocus)
                {
                    Pause(false);
                }
            }
        }
    }

    private void CurrentLevelPreloaded(LevelPreloader.Data data)
    {
    }

    /// <summary>
    /// Returns false whenever no LevelSettings instance exists, for example before a level is
    /// loaded.
    /// </summary>
    public static bool InCutscene()
    {
        return LevelSettings.HasInstance() && LevelSettings.Instance.LevelType == LevelType.Cutscene;
    }

    private void ActivateInputs()
    {
        if (InputManager.Instance.CurrentContext != null)
        {
            InputManager.Instance.CurrentContext.IsActive = true;
        }
    }

    /// <summary>
    /// A null level sends the player to the main menu with no loading screen instead of loading
    /// anything.
    /// </summary>
    private void Load(Level level)
    {
        if (level == null)
        {
            Debug.LogError("Level to load is null, level mode " + LevelManager.Mode + ", scene mode " +
                           Execution.SceneMode);
            SceneLoader.Instance.LoadNextScene(
                "MainMenuScene",
                new LoadingParameters {ShowLoading = false, StopTime = false, PlayMusic = true}
            );
            return;
        }

        // Allows LoadEndGameScene to run again for this level.
        loadingEndScene = false;

        LoadLevel(level);

        // Takes the first tile system on the Gameplay layer; if there is none, GameplayTiles keeps
        // its earlier value.
        foreach (var system in TileSystems.Values)
        {
            if (system.GetComponent<TileSystemLayer>().Layer == TileSystemLayer.LayerType.Gameplay)
            {
                GameplayTiles = system;
                break;
            }
        }

        // Normal levels in Play mode open paused on their objective, unless the objective is
        // hidden or the level is a retry.
        if (Execution.SceneMode == Execution.Mode.Play &&
            LevelSettings.Instance.LevelType == LevelType.Normal &&
            !LevelSettings.Instance.HideObjective && !retry)
        {
            StartupPause = true;
            Pause(true);
            objectivePause = true;
            StartupPause = false;
        }

        // Recorded before StartCutscene can switch the type to Cutscene, so SetEndGameParam can
        // still tell whether the level began as a Normal level.
        startLevelType = LevelSettings.Instance.LevelType;

        if (Execution.SceneMode == Execution.Mode.Play)
        {
            // Next and alternate levels are resolved once per load and reused by every end path
            // below.
            LevelManager.GetNextChapterLevel(LevelManager.CurrentChapter, LevelManager.CurrentLevel,
                out nextLevel, out nextLevelChapter);

            LevelManager.GetAlternateLevel(LevelManager.CurrentChapter, LevelManager.CurrentLevel,
                out alternateLevel);

            // Cutscenes preload the following level at once, so the load after the cutscene has
            // less to wait for.
            if (LevelSettings.Instance.LevelType == LevelType.Cutscene)
            {
                PreloadNextLevel(nextLevel);
            }
        }
    }

    /// <summary>
    /// In Play mode, also records the level as played the first time it is loaded.
    /// </summary>
    protected override void LoadLevel(Level levelToLoad)
    {
        base.LoadLevel(levelToLoad);

        if (Execution.SceneMode == Execution.Mode.Play)
        {
            var chapter = LevelManager.CurrentChapter;
            ChapterLevelContainer container = LevelManager.CurrentChapter.GetLevelContainer(levelToLoad.Id);

            if (!PlayerProgression.IsLevelPlayed(chapter, container))
                PlayerProgression.RegisterLevelAsPlayed(chapter, container);
        }
    }

    #region Spawn Level methods

    private bool loadingEndScene;
    private LevelType startLevelType;

    private Level nextLevel;
    private Chapter nextLevelChapter;

    private Level alternateLevel;

    /// <summary>
    /// Runs at most once per level load, guarded by loadingEndScene; it stops end checks, drops
    /// inputs and shows the end menu on top of the level.
    /// </summary>
    private void LoadEndGameScene()
    {
        if (!loadingEndScene)
        {
            loadingEndScene = true;
            EndGameCondition.Instance.StopChecking();
            InputManager.Instance.SetCurrentContext(null);
            GameHud.Instance.HideUiForLevelEnd();
            EndGameMenu.Instance.Show();
        }
    }

    /// <summary>
    /// Fills EndParam and updates saved progression; it does nothing outside Play mode or when the
    /// current chapter or level is null.
    /// </summary>
    private void SetEndGameParam(EndLevelState endState)
    {
        if (Execution.SceneMode != Execution.Mode.Play)
            return;

        if (LevelManager.CurrentChapter == null)
        {
            Debug.LogError(
                "GameManager.SetEndGameParam: Current chapter is null, mode: " + LevelManager.Mode);
            return;
        }

        if (LevelManager.CurrentLevel == null)
        {
            Debug.LogError("GameManager.SetEndGameParam: Current level is null, mode: " + LevelManager.Mode);
            return;
        }

        // Next-level fields and a zero delay are always set, even for carried-over stats, so
        // LoadNextLevel uses this level's successor without waiting.
        EndParam.LoadDelay = 0;
        EndParam.NextLevelChapter = nextLevelChapter;
        EndParam.NextLevel = nextLevel;

        // Carried-over stats keep their title, counts, time and end state; only fresh stats are
        // built here, and they use CompleteTiming as the next-load delay.
        if (!copyEndParam)
        {
            ChapterLevelContainer levelcontainer =
                LevelManager.CurrentChapter.GetLevelContainer(LevelManager.CurrentLevel.Id);

            if (levelcontainer == null)
            {
                Debug.LogError("GameManager.SetEndGameParam: levelContainer is null, mode: " +
                               LevelManager.Mode);
                return;
            }

            EndParam.Title = levelcontainer.Title;
            EndParam.Challenge = levelcontainer.ChallengeTitle;
            EndParam.CurrentLevelChapter = LevelManager.CurrentChapter;
            EndParam.CurrentLevel = LevelManager.CurrentLevel;
            EndParam.Unlock = startLevelType == LevelType.Normal;
            EndParam.EndLevelState = endState;
            EndParam.HumanKilled = EndGameCondition.Instance.KillHumanCondition.Dead.ToString();
            EndParam.TotalHuman = EndGameCondition.Instance.KillHumanCondition.Total.ToString();
            EndParam.RemainingZombie = EndGameCondition.Instance.ZombiesRemainingCondition.Alive.ToString();
            EndParam.TotalZombie = EndGameCondition.Instance.ZombiesRemainingCondition.Total.ToString();
            EndParam.Time = LevelTimer.ToString();
            EndParam.ChallengeComplete = LevelSettings.Instance.Challenge.IsCompleted();
            EndParam.LoadDelay = LevelSettings.Instance.CompleteTiming;
        }

        // Progress is saved and the next level unlocked only for levels that started as Normal and
        // were not lost; a copied EndParam uses its own EndLevelState here.
        if (EndParam.Unlock && EndParam.EndLevelState != EndLevelState.Lost)
        {
            var chapter = LevelManager.CurrentChapter;
            ChapterLevelContainer levelcontainer = LevelManager.CurrentChapter.GetLevelContainer(LevelManager.CurrentLevel.Id);

            if (levelcontainer == null)
            {
                Debug.LogError("GameManager.SetEndGameParam: levelContainer is null, mode: " + LevelManager.Mode);
                return;
            }

            //will save if not finished or if the challenge is newly complete
            if (!PlayerProgression.IsLevelFinished(chapter, levelcontainer)
                || (EndParam.ChallengeComplete
                    && PlayerProgression.IsLevelFinished(chapter, levelcontainer)
                    && !PlayerProgression.IsLevelChallengeComplete(chapter, levelcontainer)))
            {
                PlayerProgression.RegisterLevelCompletion(chapter, levelcontainer, EndParam.ChallengeComplete, false);
            }

            if (nextLevelChapter != null)
            {
                var unlockedChapter = nextLevelChapter;
                var unlockedLevel = nextLevel;

                // If the next level is this chapter's end cutscene, the level after that cutscene
                // is unlocked instead, so the cutscene is never the saved unlock target.
                if (nextLevelChapter == chapter && nextLevelChapter.EndCutscene != null &&
                    nextLevelChapter.EndCutscene.LevelId == nextLevel.Id)
                {
                    LevelManager.GetNextChapterLevel(nextLevelChapter,
                        LevelManager.GetLevelById(nextLevelChapter.EndCutscene.LevelId), out unlockedLevel,
                        out unlockedChapter);
                }

                if (unlockedChapter != null && unlockedLevel != null)
                {
                    var nextLevelContainer = unlockedChapter.GetLevelContainer(unlockedLevel.Id);

                    if (!PlayerProgression.IsLevelUnlocked(unlockedChapter, nextLevelContainer))
                    {
                        PlayerProgression.UnlockLevel(unlockedChapter, nextLevelContainer);
                    }
                }
            }
        }
    }

    public void PreloadNextLevel(Level lvl, Action<LevelPreloader.Data> onPreloadComplete = null)
    {
        if (Execution.SceneMode == Execution.Mode.Play)
        {
            LevelPreloader.PreloadNextLevelAsync(lvl, false, true, onPreloadComplete);
        }
    }

    public void OnCompleteLevel()
    {
        StartCoroutine(CompleteLevel());
    }

    /// <summary>
    /// The end stats are built first, then the coroutine waits CompleteTiming in non-cutscene
    /// levels; freshly computed stats then add EndParam.LoadDelay in QuickLoadLevelDelayed, so a
    /// CompleteTiming of 2 gives about 4 seconds before the load.
    /// </summary>
    private IEnumerator CompleteLevel()
    {
        StartEndLevelMenu(EndLevelState.Completed);

        if (!InCutscene())
            yield return new WaitForSeconds(LevelSettings.Instance.CompleteTiming);

        switch (Execution.SceneMode)
        {
            case Execution.Mode.Play:

                // Levels set to chain straight on load the next level with the current stats; all
                // others show the end menu.
                if (LevelSettings.Instance.LoadLevelOnWin || LevelSettings.Instance.LoadLevelOnComplete)
                {
                    GameHud.Instance.PrepareLevelEnd();
                    QuickLoadLevel(nextLevel, nextLevelChapter, EndParam.LoadDelay, GetStatsForNextLevel());
                }
                else
                {
                    LoadEndGameScene();
                }

                break;

            case Execution.Mode.Preview:
                LoadEditor();
                break;
        }
    }

    /// <summary>
    /// Returns this level's stats only when the current level is the main level of its container
    /// and the next level resolves to that same container; otherwise it returns null. Any
    /// exception, such as a null chapter or level, is logged and also gives null.
    /// </summary>
    private EndGameParam? GetStatsForNextLevel()
    {
        try
        {
            ChapterLevelContainer currentLevel = LevelManager.CurrentChapter.GetLevelContainer(LevelManager.CurrentLevel.Id);
            ChapterLevelContainer nextLevelLevelContainer = nextLevelChapter.GetLevelContainer(nextLevel.Id);
            if (currentLevel.GetMainLevel().LevelId == LevelManager.CurrentLevel.Id && currentLevel == nextLevelLevelContainer)
            {
                return EndParam;
            }
        }
        catch
        {
            Debug.LogError("LevelManager.CurrentLevel is null: " + (LevelManager.CurrentLevel == null));
            Debug.LogError("nextLevelChapter is null: " + (nextLevelChapter == null));
            Debug.LogError("nextLevel is null: " + (nextLevel == null));
        }
        return null;
    }

    /// <summary>
    /// Only the first win counts, guarded by GameConf.LevelFinished; without LoadLevelOnWin it only
    /// shows the next-level prompt, and in cutscenes it does nothing visible.
    /// </summary>
    public void OnWinLevel()
    {
        if (GameConf.LevelFinished)
            return;

        GameConf.LevelFinished = true;

        switch (Execution.SceneMode)
        {
            case Execution.Mode.Play:
                if (LevelSettings.Instance.LoadLevelOnWin)
                {
                    SetEndGameParam(EndLevelState.Won);
                    GameHud.Instance.PrepareLevelEnd();
                    QuickLoadLevel(nextLevel, nextLevelChapter, EndParam.LoadDelay, GetStatsForNextLevel());
                }
                else if (!InCutscene())
                {
                    GameHud.Instance.ObjectiveHud.DisplayNextLevel();
                }
                break;

            case Execution.Mode.Preview:
                GameHud.Instance.SetInfoText("Level Won");
                break;
        }
    }

    /// <summary>
    /// A loss after the level is already finished or won is ignored.
    /// </summary>
    public void OnLoseLevel()
    {
        if (GameConf.LevelFinished)
            return;

        StartCoroutine(LoseLevel());
    }

    private IEnumerator LoseLevel()
    {
        switch (Execution.SceneMode)
        {
            case Execution.Mode.Play:
                // StartEndLevelMenu sets GameConf.LevelFinished here, so any further lose event
                // returns at the check in OnLoseLevel.
                StartEndLevelMenu(EndLevelState.Lost);
                GameHud.Instance.PrepareLevelEnd();

                // Cutscenes act at once; other levels first wait LoseTiming.
                if (!InCutscene())
                    yield return new WaitForSeconds(LevelSettings.Instance.LoseTiming);

                switch (LevelSettings.Instance.OnLoseOption)
                {
                    case LevelSettings.LoseOption.ShowGameOver:
                        LoadEndGameScene();
                        break;

                    case LevelSettings.LoseOption.RestartCurrentLevel:
                        ReloadScene();
                        break;

                    // The next-level and alternate-level options load with no delay and no stats.
                    case LevelSettings.LoseOption.LoadNextLevel:
                        GameHud.Instance.PrepareLevelEnd();
                        QuickLoadLevel(nextLevel, nextLevelChapter);
                        break;

                    case LevelSettings.LoseOption.LoadAlternateLevel:
                        GameHud.Instance.PrepareLevelEnd();
                        QuickLoadLevel(alternateLevel, LevelManager.CurrentChapter);
                        break;

                    default:
                        LoadEndGameScene();
                        break;
                }

                break;

            case Execution.Mode.Preview:
                GameHud.Instance.SetInfoText("Level Lost");
                break;
        }
    }

    /// <summary>
    /// Freezes the level for its ending: GameEnding makes Pause a no-op from now on, and end
    /// checks, inputs, escape handling and the timer all stop. EndLevelState.None skips building
    /// end stats. Time scale is forced back to 1.
    /// </summary>
    private void StartEndLevelMenu(EndLevelState state)
    {
        GameEnding = true;

        EndGameCondition.Instance.StopChecking();
        InputManager.Instance.SetCurrentContext(null);
        EscapeManager.Instance.UnregisterCurrent();

        LevelTimer.Pause(true);

        GameConf.LevelFinished = true;

        if (state != EndLevelState.None)
        {
            SetEndGameParam(state);
        }

        CharacterSelection.SetActive(false);
        
        GameHud.Instance.PrepareLevelEnd();
        GameHud.Instance.HideUiForLevelEnd();
        
        GameSoundManager.Instance.EnableTimeChangedSound(false);
        TimeManager.Instance.ForceTimeScale(1);
    }

    #endregion

    #region Scene load methods

    /// <summary>
    /// Outside Play mode it returns to the editor; in Play mode it opens the level menu on the
    /// current chapter and source mode.
    /// </summary>
    public void BackToMenu()
    {
        if (Execution.SceneMode != Execution.Mode.Play)
        {
            LoadEditor();
            return;
        }

        EndGameCondition.Instance.StopChecking();
        Paused = true;

        var param = Parameters.Set(
            "chapter", LevelManager.CurrentChapter,
            "source_mode", LevelManager.Mode
        );
	    
        SceneLoader.Instance.LoadNextScene(
            "LevelMenuScene",
            new LoadingParameters {StopTime = true, PlayMusic = true},
            param
        );
    }

    /// <summary>
    /// Reloads this level as a retry, which skips the objective pause. With carried-over stats, a
    /// finished level restarts from the level named in EndParam; an unfinished one passes the stats
    /// on again.
    /// </summary>
    public void ReloadScene()
    {
        EndGameCondition.Instance.StopChecking();
        Paused = true;

        Level currentLevel = LevelManager.CurrentLevel;
        Chapter currentChapter = LevelManager.CurrentChapter;
        var param = Parameters.Set(
            "mode", Execution.SceneMode,
            "retry", true
        );

        if (copyEndParam)
        {
            if (GameConf.LevelFinished)
            {
                currentLevel = EndParam.CurrentLevel;
                currentChapter = EndParam.CurrentLevelChapter;
            }
            else
            {
                param.Add("stats", EndParam);
            }
        }

        param.Add("level", currentLevel);
        param.Add("chapter", currentChapter);

        SceneLoader.Instance.LoadNextScene(
            "GameScene",
            new LoadingParameters {ShowLoading = true, StopTime = true},
            param
        );
    }

    /// <summary>
    /// Like ReloadScene but with no loading screen, no time stop and no carried-over stats.
    /// </summary>
    public void QuickReloadScene()
    {
        EndGameCondition.Instance.StopChecking();
        Paused = true;
        var param = Parameters.Set(
            "level", LevelManager.CurrentLevel,
            "chapter", LevelManager.CurrentChapter,
            "mode", Execution.SceneMode,
            "retry", true
        );

        SceneLoader.Instance.LoadNextScene(
            "GameScene",
            new LoadingParameters {ShowLoading = false, StopTime = false},
            param
        );
    }

    public void LoadEndCredits()
    {
        StartCoroutine(LoadEndCreditsAsync());
    }

    /// <summary>
    /// Sets Paused directly, then ends the level with no end stats and shows the credits; after 2
    /// seconds Preview returns to the editor and Play loads the credits scene.
    /// </summary>
    public IEnumerator LoadEndCreditsAsync()
    {
        Paused = true;
        StartEndLevelMenu(EndLevelState.None);
        EndCredits.Instance.Show();

        yield return new WaitForSeconds(2f);

        if (Execution.SceneMode == Execution.Mode.Preview)
        {
            LoadEditor();
        }
        else
        {
            SceneLoader.Instance.LoadNextScene(
                "CreditsScene",
                new LoadingParameters {ShowLoading = false, StopTime = false, PlayMusic = false}
            );
        }
    }

    /// <summary>
    /// Starts QuickLoadLevelDelayed; a null level leaves the current scene running.
    /// </summary>
    public void QuickLoadLevel(Level level, Chapter chapter, float delay = 0, EndGameParam? endStats = null)
    {
        StartCoroutine(QuickLoadLevelDelayed(level, chapter, delay, endStats));
    }

    public void LoadNextLevel()
    {
        QuickLoadLevel(nextLevel, nextLevelChapter, EndParam.LoadDelay, GetStatsForNextLevel());
    }

    /// <summary>
    /// Completes the cutscene through CutsceneMode rather than loading anything here.
    /// </summary>
    public void SkipCutscene()
    {
        CutsceneMode.Instance.CompleteCutscene();
    }

    /// <summary>
    /// Loads the next level at once with no stats.
    /// </summary>
    public void OnSkipCutscene()
    {
        StartCoroutine(QuickLoadLevelDelayed(nextLevel, nextLevelChapter, 0));
    }
    
    /// <summary>
    /// Preview always returns to the editor. A null level, or an id LevelManager does not know
    /// after the delay, leaves the scene as it is. A negative delay is clamped to 0.
    /// </summary>
    public IEnumerator QuickLoadLevelDelayed(Level level, Chapter chapter, float delay, EndGameParam? endStats = null)
    {
        EndGameCondition.Instance.StopChecking();

        if (Execution.SceneMode == Execution.Mode.Preview)
        {
            LoadEditor();
            yield break;
        }

        if (level == null)
            yield break;

        delay = Mathf.Max(0, delay);

        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        if (!LevelManager.LevelExists(level.Id))
        {
            Debug.LogWarning("Level " + level + " does not exists! Fix it.");
            yield break;
        }

        Paused = true;

        // Preview has already returned above, so this gives Play.
        Execution.Mode mode = Execution.SceneMode == Execution.Mode.Preview ? Execution.Mode.Preview : Execution.Mode.Play;
        Parameters param;
        param = Parameters.Set(
            "level", level,
            "chapter", chapter,
            "mode", mode
        );

        // Stats are passed only when a value is given; the next scene's OnAwake then sets
        // copyEndParam from them.
        if (endStats.HasValue)
        {
            param.Add("stats", endStats.Value);
        }

        SceneLoader.Instance.LoadNextScene(
            "GameScene",
            new LoadingParameters {ShowLoading = false, StopTime = false}, param
        );
    }

    /// <summary>
    /// Does nothing outside Preview mode.
    /// </summary>
    public void LoadEditor()
    {
        if (Execution.SceneMode == Execution.Mode.Preview)
        {
            SceneLoader.Instance.LoadPreviousScene(
                "EditorMainScene",
                new LoadingParameters {ShowLoading = true, PlayMusic = true}
            );
        }
    }

    #endregion

    public override void SetBrushObjectData(GameObject go, Rotorz.Tile.TileSystem system, LevelElement element,
        Rotorz.Tile.TileIndex index, Rotorz.Tile.TileData tile, bool sendPaintMessage)
    {
        base.SetBrushObjectData(go, system, element, index, tile, sendPaintMessage);

        // Spawned level objects get a tile eraser tied to their tile system, tile and index.
        if (go != null)
            go.AddTileEraser(system, tile, index);
    }

    public void Pause(bool pause)
    {
        Pause(pause, true);
    }

    private bool hideHud = false;

    /// <summary>
    /// Hiding the HUD is only allowed while not paused; any pause change below shows it again.
    /// </summary>
    public void ToggleHud()
    {
        if (!Paused)
        {
            hideHud = !hideHud;
            GameHud.Instance.ToggleHud();
        }
    }

    /// <summary>
    /// Ignored once the level is ending, and only acts when the state changes. Pausing notifies
    /// listeners before time stops; resuming restarts time before notifying, and clears the focus
    /// and objective pause flags.
    /// </summary>
    public void Pause(bool pause, bool sendMessage)
    {
        if (GameEnding)
            return;

        if (pause != Paused)
        {
            Paused = pause;
            LevelTimer.Pause(Paused);

            if (hideHud)
            {
                hideHud = !hideHud;
                GameHud.Instance.ToggleHud();
            }

            if (pause)
            {
                SendChangePause(sendMessage);
                TimeManager.Instance.StopTime(true, true);
            }
            else
            {
                pausedOnFocus = false;
                objectivePause = false;
                TimeManager.Instance.ResumeTime(true);
                SendChangePause(sendMessage);
            }
        }
    }

    private void SendChangePause(bool sendMessage)
    {
        // Listeners get no message when sendMessage is false or the level is ending.
        if (sendMessage && !GameEnding && OnChangePause != null)
            OnChangePause(Paused);
    }

    public void TogglePause()
    {
        Pause(!Paused);
    }

    /// <summary>
    /// Skipped while the application is closing. Otherwise it unsubscribes from the static events
    /// so a destroyed manager is not called, and in Play mode adds this level's timer to the total
    /// time played and saves progression.
    /// </summary>
    protected override void OnDestroy()
    {
        if (ApplicationClosing)
            return;

        base.OnDestroy();

        // Unregister to end condition events.
        EndGameCondition.OnWinLevel      -= OnWinLevel;
        EndGameCondition.OnLoseLevel     -= OnLoseLevel;
        EndGameCondition.OnCompleteLevel -= OnCompleteLevel;

        LoadingScreen.OnFadeOver -= ActivateInputs;
        LoadingScreen.OnFadeOver -= StartLevelTimer;

        if (Execution.SceneMode == Execution.Mode.Play)
        {
            PlayerProgression.Current.AddTimePlayed(LevelTimer.Timespan);

            PlayerProgression.Save();
        }

        // StartEndLevelMenu has already unregistered escape handling when the level is ending.
        if (!GameEnding)
        {
            EscapeManager.Instance.UnregisterCurrent();
        }
    }
}
