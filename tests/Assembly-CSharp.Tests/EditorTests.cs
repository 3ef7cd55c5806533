/*
 * Sets up and drives the level editor scene for tests, and tests painting, erasing, chapter
 * validation and local publishing. The constructor rebuilds the level indexes, selects the
 * editor's custom-level source, makes Steam's init failure a no-op, and installs a fresh element
 * index whose one ground element has a brush the tests compare by identity. OpenEditor, which the
 * other editor test classes share, loads EditorMainScene through SceneLoader with one parameter.
 * It then builds the objects that scene needs, each inactive while its fields are set, activates
 * the LevelEditorManager last and waits until the level is loaded. Dispose restores the static
 * scene mode and clears static events before the engine reset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Rotorz.Tile;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static SceneParts;

public class EditorTests : EngineTest, IDisposable
{
    /// <summary>
    /// Read at construction so Dispose can restore the scene mode that OpenEditor sets to Edition.
    /// </summary>
    private readonly Execution.Mode sceneMode = Execution.SceneMode;
    private readonly Brush groundBrush;
    private readonly LevelElement ground;

    public EditorTests()
    {
        // This runs after EngineTest has emptied the data folder, since the base constructor runs
        // first.
        LevelManager.RebuildIndexes();
        LevelManager.Mode = LevelManager.SourceMode.EditorCustomLevels;
        SteamManager.OnInitFailed = () => { }; // as InitManager does: Steam refuses, and the program goes on without it
        groundBrush = ScriptableObject.CreateInstance<Brush>();
        groundBrush.name = "ground";
        ground = ScriptableObject.CreateInstance<LevelElement>();
        ground.name = "Ground";
        ground.Brush = groundBrush;
        ground.AllowedTileSystems = TileSystemLayer.LayerType.Gameplay;
        // A new index replaces the static one for every test, so elements added by earlier tests
        // do not carry over.
        var index = ScriptableObject.CreateInstance<LevelElementIndex>();
        Set(index, "elements", new AssetElementDictionary());
        index.AddAssetElement(ground);
        LevelElementIndex.Index = index;
        // Input settings for the "Editor" context that the chooser in OpenEditor selects.
        Resources.Register("Assets/InputSettings", InputSettings("Editor", "Drag Camera", false));
    }

    /// <summary>
    /// Explicit implementation: xUnit's disposal runs this instead of EngineTest.Dispose, and the
    /// last call reaches that base method for the engine reset.
    /// </summary>
    void IDisposable.Dispose()
    {
        Execution.SceneMode = sceneMode;
        LevelLoaderManager.OnLevelLoaded = null; // not every listener leaves these static events when destroyed
        CameraManager.OnInitialize = null;
        GameManager.OnChangePause = null;
        Dispose();
    }

    [Fact]
    public void NewLevelPaintedAndSavedLoadsBackWithItsTiles()
    {
        // The 20 passed here is checked below as the tile system's column count.
        LevelEditorManager editor = OpenEditor("new_level", new LevelLoaderManager.NewLevelParams("Meadow", 10, 20, Vector3.one));
        // Opening a new level already writes it, so the name exists before any explicit save.
        Assert.True(LevelManager.LevelExists("Meadow"));

        // Two single-tile squares at (3, 4) and (5, 6); (4, 4) lies between them and stays empty.
        editor.PaintTile(Gameplay(editor), ground, new TileIndex(3, 4), SOLVAZO.LevelEditor.Toolbox.PaintShape.Square, 1);
        editor.PaintTile(Gameplay(editor), ground, new TileIndex(5, 6), SOLVAZO.LevelEditor.Toolbox.PaintShape.Square, 1);
        editor.SaveLevel();

        LevelEditorManager reopened = OpenEditor("level", LevelManager.GetLevelByName("Meadow"));
        TileSystem tiles = Gameplay(reopened);
        Assert.Equal(20, tiles.ColumnCount);
        // The same brush instance: the reloaded tiles resolve to the registered ground element's
        // brush.
        Assert.Same(groundBrush, tiles.GetTileOrNull(3, 4)?.brush);
        Assert.Same(groundBrush, tiles.GetTileOrNull(5, 6)?.brush);
        Assert.Null(tiles.GetTileOrNull(4, 4));
    }

    [Fact]
    public void ErasingATileRemovesIt()
    {
        LevelEditorManager editor = OpenEditor("new_level", new LevelLoaderManager.NewLevelParams("Quarry", 10, 10, Vector3.one));
        TileSystem tiles = Gameplay(editor);
        editor.PaintTile(tiles, ground, new TileIndex(2, 2), SOLVAZO.LevelEditor.Toolbox.PaintShape.Square, 1);
        editor.PaintTile(tiles, ground, new TileIndex(2, 3), SOLVAZO.LevelEditor.Toolbox.PaintShape.Square, 1);

        // Erasing (2, 2) with size 1 must leave its neighbour (2, 3) in place.
        editor.EraseTile(tiles, new TileIndex(2, 2), SOLVAZO.LevelEditor.Toolbox.PaintShape.Square, 1);

        Assert.Null(tiles.GetTileOrNull(2, 2));
        Assert.NotNull(tiles.GetTileOrNull(2, 3));
    }

    [Fact]
    public void AChapterWithAMissingLevelFailsValidation()
    {
        Level level = LevelManager.CreateLevel("Harbour");
        Chapter chapter = LevelManager.CreateChapter("Coast");
        chapter.Title = new LocalizableString { Localize = false, Content = "Coast" };
        AddLevel(chapter, level.Id);
        // With its one real level the chapter validates; the errors are joined into the failure
        // message.
        Assert.True(ChapterValidator.Validate(chapter, false, out List<string> errors, out _), string.Join("; ", errors));

        // Only one level exists in the fresh folder, so its id plus 1 names none.
        AddLevel(chapter, level.Id + 1);

        Assert.False(ChapterValidator.Validate(chapter, false, out errors, out _));
        // Containers count from 1 in the message, so the second one is "Level 2".
        Assert.Equal("Level 2 has at least one invalid level assigned", Assert.Single(errors));
    }

    [Fact]
    public void PublishingAChapterLocallyWritesItAndItsLevelsThere()
    {
        // Opened only to create the level "Meadow"; the manager it returns is not needed.
        OpenEditor("new_level", new LevelLoaderManager.NewLevelParams("Meadow", 10, 20, Vector3.one));
        Chapter chapter = LevelManager.CreateChapter("Spring");
        AddLevel(chapter, LevelManager.GetLevelByName("Meadow").Id);
        LevelManager.SaveChapter(chapter);

        // Publishing runs in the background; the loop waits up to 200 polls of 10 ms, about two
        // seconds, running frames while any ThreadUpdater object exists.
        SOLVAZO.LevelEditor.PublishManager.PublishLocalChapter(chapter);
        for (int i = 0; i < 200 && UnityEngine.Object.FindObjectOfType<ThreadUpdater>() != null; i++)
        {
            System.Threading.Thread.Sleep(10);
            EngineLoop.Frame();
        }

        // The user id and chapter id, joined by a dot, name the published folder under the
        // custom-levels chapters path.
        string published = Path.Combine(LevelManager.GetChaptersPath(LevelManager.SourceMode.CustomLevels, true), UserManager.UserId + "." + chapter.Id);
        Assert.Equal(chapter.Id, Serializer.DeserializeObjectFromFile<Chapter>(Path.Combine(published, "Spring.chp")).Id);
        Assert.True(File.Exists(Path.Combine(published, "Spring.chpm")));
        // The level copied into the Levels subfolder must hold tile systems.
        Assert.NotEmpty(Serializer.DeserializeObjectFromFile<SerializableLevel>(Path.Combine(published, "Levels", "Meadow.lvl")).TileSystems);
    }

    /// <summary>
    /// All four texts get one non-localized string, so in the validation test the only error can
    /// come from a level id.
    /// </summary>
    private static void AddLevel(Chapter chapter, ulong levelId)
    {
        ChapterLevelContainer container = chapter.AddLevelContainer();
        container.Title = container.Objective = container.ChallengeTitle = container.Challenge = new LocalizableString { Localize = false, Content = "text" };
        chapter.AddLevelToContainer(container, new ChapterLevel(levelId));
    }

    private static TileSystem Gameplay(LevelLoaderManager editor)
    {
        return editor.TileSystems[TileSystemLayer.LayerType.Gameplay];
    }

    /// <summary>Loads the editor scene as the editor menus do (SceneLoader with its parameters), then creates its objects (and the level's other objects a caller hands).</summary>
    internal LevelEditorManager OpenEditor(string key, object value, Action<Transform> levelObjects = null)
    {
        bool loaded = false;
        // Set by the sceneLoaded handler; |= keeps it true once the editor scene has loaded, even
        // if another scene loads after it.
        Action<Scene, LoadSceneMode> onLoaded = (scene, mode) => loaded |= scene.name == "EditorMainScene";
        SceneManager.sceneLoaded += onLoaded;
        SceneLoader.Instance.LoadNextScene("EditorMainScene", new LoadingParameters(), Parameters.Set(key, value));
        SceneLoader.Instance.ReadyToLoad();
        // Up to 20 frames; the assertion after the loop fails the test if the scene never loaded.
        for (int i = 0; i < 20 && !loaded; i++)
        {
            EngineLoop.Frame();
        }
        SceneManager.sceneLoaded -= onLoaded;
        Assert.True(loaded);

        // Edition mode goes both on a chooser object and on the static Execution.SceneMode, which
        // Dispose restores.
        new GameObject("PlayModeChooser").AddComponent<PlayModeChooser>().CurrentMode = Execution.Mode.Edition;
        Execution.SceneMode = Execution.Mode.Edition;

        // The tile and decor system templates sit under an inactive Prefabs root, so their
        // components stay asleep; the editor is given their transforms.
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        var tileSystems = new GameObject("TileSystems");
        tileSystems.transform.SetParent(prefabs.transform, false);
        var gameplay = new GameObject("Gameplay");
        gameplay.transform.SetParent(tileSystems.transform, false);
        gameplay.AddComponent<TileSystem>();
        // The Gameplay layer is the key that Gameplay() and the tests use to look up TileSystems.
        Set(gameplay.AddComponent<TileSystemLayer>(), "layer", TileSystemLayer.LayerType.Gameplay);
        Set(gameplay.AddComponent<RenamedObject>(), "formerNames", new string[0]);
        var decorSystems = new GameObject("DecorSystems");
        decorSystems.transform.SetParent(prefabs.transform, false);

        // Inactive while its context is set to "Editor" and setContext to value 1, built with
        // Enum.ToObject from that field's declared type.
        var inputs = new GameObject("InputContextChooser");
        inputs.SetActive(false);
        var chooser = inputs.AddComponent<InputContextChooser>();
        Set(chooser, "context", "Editor");
        Set(chooser, "setContext", Enum.ToObject(Field(typeof(InputContextChooser), "setContext").FieldType, 1));
        inputs.SetActive(true);

        // Camera parts are added and assigned while the object is inactive, so CameraManager
        // awakes with bloom, noise, scroll, zoom and both cameras set.
        var camera = new GameObject("CameraManager");
        camera.SetActive(false);
        var cameraManager = camera.AddComponent<CameraManager>();
        Set(cameraManager, "bloom", camera.AddComponent<UnityStandardAssets.ImageEffects.Bloom>());
        Set(cameraManager, "noise", camera.AddComponent<UnityStandardAssets.ImageEffects.NoiseAndScratches>());
        Set(cameraManager, "scroll", camera.AddComponent<CameraScroll>());
        var zoom = camera.AddComponent<CameraZoom>();
        Set(cameraManager, "zoom", zoom);
        Set(cameraManager, "mainCamera", camera.AddComponent<Camera>());
        // The zoom's camera list holds the main camera, read back through the manager once it has
        // been set.
        zoom.Cameras = new List<Camera> { cameraManager.MainCamera };
        var sky = new GameObject("SkyCamera");
        sky.transform.SetParent(camera.transform, false);
        Set(cameraManager, "skyCamera", sky.AddComponent<Camera>());
        camera.SetActive(true);

        // GameObjects holds the level settings, tied to the camera parts above, plus whatever the
        // caller's levelObjects adds before the editor starts.
        var objects = new GameObject("GameObjects");
        var settingsObject = new GameObject("LevelSettings");
        settingsObject.transform.SetParent(objects.transform, false);
        settingsObject.SetActive(false);
        var settings = settingsObject.AddComponent<LevelSettings>();
        settings.CameraZoom = cameraManager.Zoom;
        settings.CameraScroll = cameraManager.Scroll;
        settings.CameraContainer = camera.transform;
        settingsObject.SetActive(true);
        levelObjects?.Invoke(objects.transform);

        // The manager is added last and inactive, so when it awakes every object it is handed
        // exists; its Container is a new, empty Level object.
        var managerObject = new GameObject("LevelEditorManager");
        managerObject.SetActive(false);
        var editor = managerObject.AddComponent<LevelEditorManager>();
        Set(editor, "Container", new GameObject("Level").transform);
        Set(editor, "TileSystemsPrefab", tileSystems.transform);
        Set(editor, "DecorSystemsPrefab", decorSystems.transform);
        Set(editor, "GameObjectsContainer", objects.transform);
        editor.MoverPreview = new GameObject("MoverPreview").AddComponent<tk2dSprite>();
        managerObject.SetActive(true);

        // Three frames to load the level, after which IsLevelLoaded must be true.
        EngineLoop.Run(3);
        Assert.True(editor.IsLevelLoaded);
        return editor;
    }
}
