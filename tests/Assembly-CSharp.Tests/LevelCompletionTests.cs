/*
 * Drives a level through the game scene, from start to end, and checks the result. The constructor
 * clears static events and indexes and installs a one-element level element index.
 * ChapterWithOneLevel writes a level file and its metadata and saves a chapter that holds the
 * level. PlayLevel loads GameScene through SceneLoader with the level and chapter as parameters,
 * then builds the objects GameManager works with. The tests step frames with EngineLoop and read
 * EndGameCondition, GameManager, PlayerProgression and the saved progression file. Dispose puts
 * back the scene mode captured at construction and clears static level and event state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static SceneParts;

public partial class LevelCompletionTests : EngineTest, IDisposable
{
    /// <summary>
    /// Captured when the test object is built, so Dispose can restore the scene mode that was
    /// active before PlayLevel switched it to Play.
    /// </summary>
    private readonly Execution.Mode sceneMode = Execution.SceneMode;

    public LevelCompletionTests()
    {
        // Static events outlive the objects of earlier tests: not every listener leaves them when destroyed.
        EndGameCondition.OnWinLevel = EndGameCondition.OnLoseLevel = EndGameCondition.OnCompleteLevel = null;
        LoadingScreen.OnFadeOver = LoadingScreen.OnFadeStart = null;
        SteamManager.OnInitFailed = () => { }; // as InitManager does: Steam refuses, and the program goes on without it
        LevelManager.RebuildIndexes();
        LevelManager.Mode = LevelManager.SourceMode.Default;
        var index = ScriptableObject.CreateInstance<LevelElementIndex>();
        // Set writes the private field directly, so the index has a dictionary before
        // AddAssetElement uses it.
        Set(index, "elements", new AssetElementDictionary());
        var decor = ScriptableObject.CreateInstance<LevelElement>(); // an empty index has no dictionary to enumerate; the shipped one is never empty
        decor.ElementType = LevelElement.Type.Decor;
        index.AddAssetElement(decor);
        // Replaces the static index, so level loading in these tests sees only the one decor
        // element.
        LevelElementIndex.Index = index;
        Resources.Register("Assets/InputSettings", InputSettings("General", "Escape", false)); // what EscapeManager reads on this path
    }

    /// <summary>
    /// Explicit implementation: the unqualified Dispose() at its end binds to the class or base
    /// member, not to this method, so it does not recurse.
    /// </summary>
    void IDisposable.Dispose()
    {
        Execution.SceneMode = sceneMode;
        // Nulling these statics keeps a level, chapter or listener from one test out of the next.
        LevelManager.CurrentLevel = null;
        LevelManager.CurrentChapter = null;
        LevelLoaderManager.OnLevelLoaded = null;
        GameManager.OnChangePause = null;
        Dispose();
    }

    /// <summary>
    /// Builds a TileSystems root with one Gameplay child that carries a TileSystem, a
    /// TileSystemLayer set to Gameplay and a RenamedObject with no former names.
    /// </summary>
    private static Transform GameplayTileSystems()
    {
        var prefab = new GameObject("TileSystems");
        var system = new GameObject("Gameplay");
        system.transform.SetParent(prefab.transform, false);
        // The child stays inactive while its components are added and their private fields are
        // set. Unity delays Awake and OnEnable until activation, so they run only once the fields
        // hold their values.
        system.SetActive(false);
        system.AddComponent<Rotorz.Tile.TileSystem>();
        Set(system.AddComponent<TileSystemLayer>(), "layer", TileSystemLayer.LayerType.Gameplay);
        Set(system.AddComponent<RenamedObject>(), "formerNames", new string[0]);
        system.SetActive(true);
        return prefab.transform;
    }

    /// <summary>A one-level chapter whose level file holds a 4x4 gameplay tile system.</summary>
    internal static Chapter ChapterWithOneLevel(ulong levelId)
    {
        var tiles = GameplayTileSystems().GetComponentInChildren<Rotorz.Tile.TileSystem>();
        tiles.CreateSystem(1, 1, 1, 4, 4, 4, 4);
        // The level file and its .lvlm metadata sit side by side under the current levels path.
        // The metadata carries the id that GetLevelById looks up, and Refresh makes the index see
        // both files.
        Serializer.SerializeObjectToFile(Path.Combine(LevelManager.CurrentLevelsPath, "Yard.lvl"), new SerializableLevel("Yard", new[] { tiles }, null, null), null, true);
        Serializer.SerializeObjectToFile(Path.Combine(LevelManager.CurrentLevelsPath, "Yard.lvlm"), new LevelMetadata { Id = levelId }, null, true);
        LevelManager.LevelIndex.Refresh();
        Chapter chapter = LevelManager.CreateChapter("Chapter 1");
        // A new container holds only this level, so the chapter has exactly one container and its
        // level is levelId.
        chapter.AddLevelToContainer(chapter.AddLevelContainer(), new ChapterLevel(levelId));
        LevelManager.SaveChapter(chapter);
        return chapter;
    }

    /// <summary>Starts the level as the level menu does (SceneLoader with its parameters), then creates the game scene's objects GameManager uses at the end of a level.</summary>
    internal static (GameManager, EndGameCondition) PlayLevel(Level level, Chapter chapter, Action<LevelSettings> configure)
    {
        // The level, the chapter and Play mode travel to the game scene as named parameters.
        SceneLoader.Instance.LoadNextScene("GameScene", new LoadingParameters(), Parameters.Set("level", level, "chapter", chapter, "mode", Execution.Mode.Play));
        SceneLoader.Instance.ReadyToLoad();
        // Steps at most 20 frames until GameScene is active; the assertion that follows fails the
        // test if the load takes longer.
        for (int i = 0; i < 20 && SceneManager.GetActiveScene().name != "GameScene"; i++)
            EngineLoop.Frame();
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        // Set once the scene has loaded; Dispose restores the earlier value.
        Execution.SceneMode = Execution.Mode.Play;

        WinLoseTests.CreateMutationSelector();
        Create<TimeManager>("TimeManager", null, ("timescaleRange", new Range(0, 3)));

        var objects = new GameObject("GameObjects").transform;
        var settings = Create<LevelSettings>("LevelSettings", objects);
        settings.enabled = false; // its camera wiring is left out: Start is not run
        // The caller's settings are applied before Challenge.Initialize, so the challenge is set
        // up from the configured LevelSettings.
        configure(settings);
        settings.Challenge.Initialize(); // what LevelSettings.Initialize hooks on the loading screen's fade-over
        // The condition sits under the same GameObjects container as LevelSettings, and that
        // container is also handed to GameManager below.
        EndGameCondition condition = Create<EndGameCondition>("EndGameCondition", objects);

        var selection = new GameObject("CharacterSelection");
        selection.SetActive(false); // on this path GameManager only switches it off; awake, it wants the game's input context and camera
        // GameManager gets a level container, the tile hierarchy from GameplayTileSystems, an
        // empty decor root, the shared objects container and the inactive
        // CharacterSelectionManager.
        GameManager game = Create<GameManager>("GameManager", null,
            ("Container", new GameObject("Level").transform), ("TileSystemsPrefab", GameplayTileSystems()),
            ("DecorSystemsPrefab", new GameObject("DecorSystems").transform), ("GameObjectsContainer", objects),
            ("CharacterSelection", selection.AddComponent<CharacterSelectionManager>()));
        Create<GameHud>("GameHud", null, ("hudGroup", new GameObject("Hud").AddComponent<CanvasGroup>()), ("infoText", new GameObject("Info").AddComponent<TMPro.TextMeshProUGUI>()),
            ("ScreenSpaceCanvas", new GameObject("Screen").AddComponent<Canvas>()), ("WorldSpaceCanvas", new GameObject("World").AddComponent<Canvas>()),
            ("DialoguesCanvas", new GameObject("Dialogues").AddComponent<Canvas>()));
        return (game, condition);
    }

    /// <summary>
    /// The level needs its kill target and completes on a win. With one target and one zombie
    /// registered, 60 frames pass without an end. Killing the target then ends the level within 30
    /// frames. Completion appears in PlayerProgression and, after the game object is destroyed and
    /// one frame passes, in Save.sav.
    /// </summary>
    [Fact]
    public void LevelWhoseWinConditionIsMetEndsAndItsCompletionIsRegisteredAndSaved()
    {
        Chapter chapter = ChapterWithOneLevel(7);
        ChapterLevelContainer container = chapter.LevelContainers[0];
        (GameManager game, EndGameCondition condition) = PlayLevel(LevelManager.GetLevelById(7), chapter, settings =>
        {
            settings.LevelType = LevelType.Normal;
            settings.HideObjective = true;
            settings.UseKillTargetConditions = true;
            settings.CompleteLevelOnWin = true;
        });
        var target = new GameObject("Target");
        condition.KillTargetCondition.Add(target);
        // The zombie is never killed, so the completion asserted below comes from the kill-target
        // condition alone.
        condition.ZombiesRemainingCondition.Add(new GameObject("Zombie"));
        EngineLoop.Run(60);
        Assert.False(condition.LevelComplete);
        Assert.False(PlayerProgression.IsLevelFinished(chapter, container));

        condition.KillTargetCondition.Kill(target);
        EngineLoop.Run(30);

        Assert.True(condition.LevelComplete);
        Assert.Equal(EndLevelState.Completed, game.EndParam.EndLevelState);
        Assert.True(PlayerProgression.IsLevelFinished(chapter, container));
        UnityEngine.Object.Destroy(game.gameObject); // leaving the game scene saves the progression
        // Unity carries out Destroy at the end of the frame, so this frame is what runs the save.
        EngineLoop.Frame();
        var saved = new SettingsFile(FileHelper.SaveDataPath, "Save.sav").Load<PlayerProgression>(); // as PlayerProgression loads it
        // Single fails if the file holds no entry, or several entries, for this chapter.
        Assert.True(saved.UnlockedChapters.Single(completion => completion.ChapterId == chapter.Id).IsLevelFinished(container));
    }

    /// <summary>
    /// Level 8 is set as the chapter's end cutscene rather than a container level and is played
    /// directly. The test checks that the current chapter and level come from the parameters and
    /// that GameManager's private nextLevel stays null.
    /// </summary>
    [Fact]
    public void TheLastChaptersEndCutsceneHasNoNextLevel()
    {
        Chapter chapter = ChapterWithOneLevel(7);
        var tiles = GameplayTileSystems().GetComponentInChildren<Rotorz.Tile.TileSystem>();
        tiles.CreateSystem(1, 1, 1, 4, 4, 4, 4);
        // A second level file, Ending, with id 8, written beside Yard from ChapterWithOneLevel.
        Serializer.SerializeObjectToFile(Path.Combine(LevelManager.CurrentLevelsPath, "Ending.lvl"), new SerializableLevel("Ending", new[] { tiles }, null, null), null, true);
        Serializer.SerializeObjectToFile(Path.Combine(LevelManager.CurrentLevelsPath, "Ending.lvlm"), new LevelMetadata { Id = 8 }, null, true);
        LevelManager.LevelIndex.Refresh();
        chapter.PlayEndCutscene = true;
        chapter.EndCutscene = new ChapterLevel(8);
        LevelManager.SaveChapter(chapter);

        (GameManager game, _) = PlayLevel(LevelManager.GetLevelById(8), chapter, settings =>
        {
            settings.LevelType = LevelType.Normal;
            settings.HideObjective = true;
        });
        EngineLoop.Run(60);

        Assert.Same(chapter, LevelManager.CurrentChapter);
        Assert.Equal(8ul, LevelManager.CurrentLevel.Id);
        Assert.Null(Get<Level>(game, "nextLevel")); // not the chapter's level 7 over again
    }
}
