using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelCompletionTests : EngineTest, IDisposable
{
    private readonly Execution.Mode sceneMode = Execution.SceneMode;

    public LevelCompletionTests()
    {
        // Static events outlive the objects of earlier tests (the engine reset sends no OnDestroy).
        EndGameCondition.OnWinLevel = EndGameCondition.OnLoseLevel = EndGameCondition.OnCompleteLevel = null;
        LoadingScreen.OnFadeOver = LoadingScreen.OnFadeStart = null;
        SteamManager.OnInitFailed = () => { }; // as InitManager does: Steam refuses, and the program goes on without it
        LevelManager.RebuildIndexes();
        LevelManager.Mode = LevelManager.SourceMode.Default;
        var index = ScriptableObject.CreateInstance<LevelElementIndex>();
        Set(index, "elements", new AssetElementDictionary());
        var decor = ScriptableObject.CreateInstance<LevelElement>(); // an empty index has no dictionary to enumerate; the shipped one is never empty
        decor.ElementType = LevelElement.Type.Decor;
        index.AddAssetElement(decor);
        LevelElementIndex.Index = index;
        Resources.Register("Assets/InputSettings", GeneralInputs());
    }

    /// <summary>The input settings asset with the one context and action the game scene reads on this path (EscapeManager's).</summary>
    private static InputAsset GeneralInputs()
    {
        var action = new Framework.Inputs.UserAction();
        Set(action, "name", "Escape");
        var context = new Framework.Inputs.Context();
        Set(context, "name", "General");
        object actions = Field(typeof(Framework.Inputs.Context), "actions").GetValue(context);
        actions.GetType().GetMethod("Add", new[] { typeof(string), typeof(Framework.Inputs.UserAction) }).Invoke(actions, new object[] { "Escape", action });
        var asset = ScriptableObject.CreateInstance<InputAsset>();
        object configs = Field(typeof(InputAsset), "configs").GetValue(asset);
        Type contextsType = configs.GetType().BaseType.GetGenericArguments()[1];
        object contexts = Activator.CreateInstance(contextsType, true);
        contextsType.GetMethod("Add", new[] { typeof(string), typeof(Framework.Inputs.Context) }).Invoke(contexts, new object[] { "General", context });
        configs.GetType().GetMethod("Add", new[] { typeof(string), contextsType }).Invoke(configs, new object[] { Framework.Inputs.InputManager.DefaultConfigName, contexts });
        return asset;
    }

    void IDisposable.Dispose()
    {
        Execution.SceneMode = sceneMode;
        LevelManager.CurrentLevel = null;
        LevelManager.CurrentChapter = null;
        LevelLoaderManager.OnLevelLoaded = null;
        GameManager.OnChangePause = null;
        Dispose();
    }

    private static FieldInfo Field(Type type, string name)
    {
        FieldInfo field = null;
        for (; field == null && type != null; type = type.BaseType)
            field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
        return field;
    }

    private static void Set(object target, string name, object value) => Field(target.GetType(), name).SetValue(target, value);

    private static Transform GameplayTileSystems()
    {
        var prefab = new GameObject("TileSystems");
        var system = new GameObject("Gameplay");
        system.transform.SetParent(prefab.transform, false);
        system.SetActive(false);
        system.AddComponent<Rotorz.Tile.TileSystem>();
        Set(system.AddComponent<TileSystemLayer>(), "layer", TileSystemLayer.LayerType.Gameplay);
        Set(system.AddComponent<RenamedObject>(), "formerNames", new string[0]);
        system.SetActive(true);
        return prefab.transform;
    }

    /// <summary>A one-level chapter whose level file holds a 4x4 gameplay tile system.</summary>
    private static Chapter ChapterWithOneLevel(ulong levelId)
    {
        var tiles = GameplayTileSystems().GetComponentInChildren<Rotorz.Tile.TileSystem>();
        tiles.CreateSystem(1, 1, 1, 4, 4, 4, 4);
        Serializer.SerializeObjectToFile(Path.Combine(LevelManager.CurrentLevelsPath, "Yard.lvl"), new SerializableLevel("Yard", new[] { tiles }, null, null), null, true);
        Serializer.SerializeObjectToFile(Path.Combine(LevelManager.CurrentLevelsPath, "Yard.lvlm"), new LevelMetadata { Id = levelId }, null, true);
        LevelManager.LevelIndex.Refresh();
        Chapter chapter = LevelManager.CreateChapter("Chapter 1");
        chapter.AddLevelToContainer(chapter.AddLevelContainer(), new ChapterLevel(levelId));
        LevelManager.SaveChapter(chapter);
        return chapter;
    }

    /// <summary>Starts the level as the level menu does (SceneLoader with its parameters), then creates the game scene's objects GameManager uses at the end of a level.</summary>
    private static (GameManager, EndGameCondition) PlayLevel(Level level, Chapter chapter, Action<LevelSettings> configure)
    {
        SceneLoader.Instance.LoadNextScene("GameScene", new LoadingParameters(), Parameters.Set("level", level, "chapter", chapter, "mode", Execution.Mode.Play));
        SceneLoader.Instance.ReadyToLoad();
        for (int i = 0; i < 20 && SceneManager.GetActiveScene().name != "GameScene"; i++)
            EngineLoop.Frame();
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        Execution.SceneMode = Execution.Mode.Play;

        var contamination = ScriptableObject.CreateInstance<ContaminationMutation>();
        contamination.Type = MutationType.Contamination;
        var config = ScriptableObject.CreateInstance<MutationsConfigAsset>();
        config.MutationConfig = new MutationsConfig();
        foreach (string field in new[] { "baseConfigs", "blockerConfigs", "tankConfigs", "climberConfigs" })
            Set(config.MutationConfig, field, new MutationConfigDictionary());
        Create<MutationSelector>("MutationSelector", null, ("Mutations", new List<CharacterMutation> { contamination }), ("MutationsConfig", config));
        Create<TimeManager>("TimeManager", null, ("timescaleRange", new Range(0, 3)));

        var objects = new GameObject("GameObjects").transform;
        var settings = Create<LevelSettings>("LevelSettings", objects);
        settings.enabled = false; // its camera wiring is left out: Start is not run
        configure(settings);
        settings.Challenge.Initialize(); // what LevelSettings.Initialize hooks on the loading screen's fade-over
        EndGameCondition condition = Create<EndGameCondition>("EndGameCondition", objects);

        var selection = new GameObject("CharacterSelection");
        selection.SetActive(false); // on this path GameManager only switches it off; awake, it wants the game's input context and camera
        GameManager game = Create<GameManager>("GameManager", null,
            ("Container", new GameObject("Level").transform), ("TileSystemsPrefab", GameplayTileSystems()),
            ("DecorSystemsPrefab", new GameObject("DecorSystems").transform), ("GameObjectsContainer", objects),
            ("CharacterSelection", selection.AddComponent<CharacterSelectionManager>()));
        return (game, condition);
    }

    private static T Create<T>(string name, Transform parent, params (string, object)[] fields) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.SetActive(false);
        T component = go.AddComponent<T>();
        foreach ((string field, object value) in fields)
            Set(component, field, value);
        go.SetActive(true);
        return component;
    }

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
        EngineLoop.Frame();
        var saved = new SettingsFile(FileHelper.SaveDataPath, "Save.sav").Load<PlayerProgression>(); // as PlayerProgression loads it
        Assert.True(saved.UnlockedChapters.Single(completion => completion.ChapterId == chapter.Id).IsLevelFinished(container));
    }
}
