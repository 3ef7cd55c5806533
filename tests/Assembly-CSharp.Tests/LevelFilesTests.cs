/*
 * Checks that level and save files round trip. A level painted with tiles, decor and an object is
 * written and then loaded back by a separate loader. LevelManager's indexes are rebuilt from files
 * on disk. Progression is saved and read back through PlayerProgression's private Load.
 * InitManager's custom-level transfer moves a folder into the save data path. Before each test the
 * constructor rebuilds the indexes, reloads Save.sav as at a start and resets the source mode.
 * Helpers write bare level files, save chapters and build a LevelLoader whose fields are set by
 * reflection while its GameObject is inactive.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static SceneParts;

public class LevelFilesTests : EngineTest
{
    public LevelFilesTests()
    {
        LevelManager.RebuildIndexes();
        // Reloading here replaces progression left by an earlier test with whatever Save.sav holds
        // now.
        LoadProgressionAsAtAStart();
        LevelManager.Mode = LevelManager.SourceMode.Default;
    }

    /// <summary>Loads Save.sav as the game does at a start (PlayerProgression's static constructor, which runs only once here).</summary>
    private static void LoadProgressionAsAtAStart()
    {
        // The second slot is the out argument: Invoke writes the loaded progression back into
        // arguments[1], which is then stored as defaultProgression.
        var arguments = new object[] { new SettingsFile(FileHelper.SaveDataPath, "Save.sav"), null };
        typeof(PlayerProgression).GetMethod("Load", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, arguments);
        typeof(PlayerProgression).GetField("defaultProgression", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, arguments[1]);
    }

    private static void WriteLevel(string folder, string name, ulong id)
    {
        // A level with no tile systems, decor or objects; the .lvlm beside it carries the id.
        Serializer.SerializeObjectToFile(Path.Combine(folder, name + ".lvl"), new SerializableLevel(name, null, null, null), null, false, true);
        Serializer.SerializeObjectToFile(Path.Combine(folder, name + ".lvlm"), new LevelMetadata { Id = id }, null, false, true);
    }

    private static Chapter CreateChapterWithLevels(string name, params ulong[] levelIds)
    {
        Chapter chapter = LevelManager.CreateChapter(name);
        // Each id gets its own new container in the order given, and the chapter is saved once
        // after all of them. For ids 22 and 11, the containers' main levels read 22 then 11.
        foreach (ulong levelId in levelIds)
        {
            chapter.AddLevelToContainer(chapter.AddLevelContainer(), new ChapterLevel(levelId));
        }
        LevelManager.SaveChapter(chapter);
        return chapter;
    }

    /// <summary>
    /// Wraps LoadLevel in a public Load, so these tests and LevelLinksTests can load a level
    /// without going through a scene's flow.
    /// </summary>
    internal class LevelLoader : LevelLoaderManager
    {
        public void Load(Level level) => LoadLevel(level);
    }


    /// <summary>
    /// Builds a Systems root with a Gameplay child that holds TLayer, with its layerField set to
    /// layer. The extra component depends on TLayer: a TileSystem is added before a TileSystemLayer
    /// and a DecorSystem after a DecorSystemLayer. Any other TLayer gets neither.
    /// </summary>
    private static Transform SystemPrefab<TLayer>(string layerField, object layer) where TLayer : Component
    {
        var prefab = new GameObject("Systems");
        var system = new GameObject("Gameplay");
        system.transform.SetParent(prefab.transform, false);
        system.SetActive(false);
        if (typeof(TLayer) == typeof(TileSystemLayer)) system.AddComponent<Rotorz.Tile.TileSystem>();
        Set(system.AddComponent<TLayer>(), layerField, layer);
        if (typeof(TLayer) == typeof(DecorSystemLayer)) system.AddComponent<DecorSystem>();
        Set(system.AddComponent<RenamedObject>(), "formerNames", new string[0]);
        system.SetActive(true);
        return prefab.transform;
    }

    /// <summary>The game scene's level loader as its prefab holds it: tile and decor system prefabs, the objects container, and the level element index.</summary>
    internal static LevelLoader CreateLevelLoader(Transform objects)
    {
        var go = new GameObject("LevelLoader");
        // The loader stays inactive while its fields are set, so Unity runs its Awake and OnEnable
        // only after all four fields hold values.
        go.SetActive(false);
        var loader = go.AddComponent<LevelLoader>();
        Set(loader, "Container", new GameObject("Level").transform);
        Set(loader, "TileSystemsPrefab", SystemPrefab<TileSystemLayer>("layer", TileSystemLayer.LayerType.Gameplay));
        // On DecorSystemLayer the field is named DecorLayer, not layer as on TileSystemLayer.
        Set(loader, "DecorSystemsPrefab", SystemPrefab<DecorSystemLayer>("DecorLayer", DecorSystemLayer.LayerType.Gameplay));
        Set(loader, "GameObjectsContainer", objects);
        go.SetActive(true);
        return loader;
    }

    /// <summary>
    /// Puts a ProgressionUnlocker with the given progressionValue under the objects container. The
    /// round-trip test saves one with 4 and loads into one with 0, so finding 4 afterwards shows
    /// the value came from the file.
    /// </summary>
    private static GameObject Unlocker(Transform objects, int progressionValue)
    {
        var unlocker = new GameObject("Unlocker");
        unlocker.transform.SetParent(objects, false);
        Set(unlocker.AddComponent<ProgressionUnlocker>(), "progressionValue", progressionValue);
        return unlocker;
    }

    [Fact]
    public void ALevelWithTilesDecorAndAnObjectWithSettingsSavedAndLoadedComesBackTheSame()
    {
        // A wall brush allowed on the gameplay tile system and a plant decor with a sprite prefab,
        // registered in a fresh index that both loaders below share.
        var wall = ScriptableObject.CreateInstance<LevelElement>();
        wall.Brush = ScriptableObject.CreateInstance<Rotorz.Tile.Brush>();
        wall.Brush.name = "Wall";
        wall.AllowedTileSystems = TileSystemLayer.LayerType.Gameplay;
        var plant = ScriptableObject.CreateInstance<LevelElement>();
        plant.ElementType = LevelElement.Type.Decor;
        plant.AllowedDecorSystems = DecorSystemLayer.LayerType.Gameplay;
        plant.DecorPrefab = new GameObject("Plant");
        plant.DecorPrefab.AddComponent<tk2dSprite>();
        plant.AttachPoints = new System.Collections.Generic.List<AttachPoint>();
        var index = ScriptableObject.CreateInstance<LevelElementIndex>();
        Set(index, "elements", new AssetElementDictionary());
        index.AddAssetElement(wall);
        index.AddAssetElement(plant);
        LevelElementIndex.Index = index;
        LevelManager.Mode = LevelManager.SourceMode.EditorCustomLevels;

        var objects = new GameObject("Objects").transform;
        Unlocker(objects, 4);
        LevelLoader editor = CreateLevelLoader(objects);
        var tiles = editor.TileSystems[TileSystemLayer.LayerType.Gameplay];
        // The grid asserted after the load is 5 rows by 6 columns.
        tiles.CreateSystem(1, 1, 1, 5, 6, 6, 5);
        // Wall tiles go at (1, 2) and (4, 5), the two cells checked after the load.
        editor.PaintSingleTile(tiles, wall, new Rotorz.Tile.TileIndex(1, 2), 0);
        editor.PaintSingleTile(tiles, wall, new Rotorz.Tile.TileIndex(4, 5), 0);
        editor.PaintDecor(editor.DecorSystems[DecorSystemLayer.LayerType.Gameplay], plant.AssetId, plant, new Vector3(2, -3, 0), 5, true, false);
        // as LevelEditorManager.SaveLevel writes it
        var saved = new SerializableLevel("Garden", editor.TileSystems.Values, editor.DecorSystems.Values, new[] { objects.GetChild(0).gameObject });
        Serializer.SerializeObjectToFile(Path.Combine(LevelManager.CurrentLevelsPath, "Garden.lvl"), saved, null, false, true);
        Serializer.SerializeObjectToFile(Path.Combine(LevelManager.CurrentLevelsPath, "Garden.lvlm"), new LevelMetadata { Id = 5 }, null, false, true);
        LevelManager.LevelIndex.Refresh();

        // A second container and loader, separate from the first, so anything found after the load
        // can only come from the file.
        var newObjects = new GameObject("Objects").transform;
        GameObject unlocker = Unlocker(newObjects, 0);
        LevelLoader game = CreateLevelLoader(newObjects);
        game.Load(LevelManager.GetLevelById(5));

        Assert.True(game.IsLevelLoaded);
        var loadedTiles = game.TileSystems[TileSystemLayer.LayerType.Gameplay];
        Assert.Equal((5, 6), (loadedTiles.RowCount, loadedTiles.ColumnCount));
        Assert.Equal(wall.Brush, loadedTiles.GetTileOrNull(1, 2)?.brush);
        Assert.Equal(wall.Brush, loadedTiles.GetTileOrNull(4, 5)?.brush);
        // Counts filled cells over all 30 cells of the 5 by 6 grid, with cell / 6 as the row and
        // cell % 6 as the column. Cell 8 is (1, 2) and cell 29 is (4, 5); a count of 2 means
        // nothing else was painted or loaded.
        Assert.Equal(2, Enumerable.Range(0, 30).Count(cell => loadedTiles.GetTileOrNull(cell / 6, cell % 6) != null));
        Decor decor = Assert.Single(game.DecorSystems[DecorSystemLayer.LayerType.Gameplay].Decors.Values);
        // The decor keeps the GUID, position, sorting order 5 and horizontal flip it was painted
        // with.
        Assert.Equal((plant.AssetId, new Vector3(2, -3, 0), 5, true), (decor.Guid, decor.Position, decor.SortingOrder, decor.HFlip));
        Assert.Equal(4, Get<int>(unlocker.GetComponent<ProgressionUnlocker>(), "progressionValue"));
    }

    [Fact]
    public void LevelManagerListsTheChaptersAndLevelsOnDiskAndFindsALevelById()
    {
        LevelManager.Mode = LevelManager.SourceMode.EditorCustomLevels;
        WriteLevel(LevelManager.CurrentLevelsPath, "Bridge", 11);
        WriteLevel(LevelManager.CurrentLevelsPath, "Alley", 22);
        // The ids are listed 22 then 11, the reverse of the order in which the files were written.
        CreateChapterWithLevels("First steps", 22, 11);

        // Rebuilt after the writes, so the indexes read the new files.
        LevelManager.RebuildIndexes();

        // Alley is expected before Bridge although Bridge was written first, while the chapter
        // keeps its own container order of 22 then 11.
        Assert.Equal(new[] { "Alley", "Bridge" }, LevelManager.GetLevels().Select(level => level.Name));
        Assert.Equal("Bridge", LevelManager.GetLevelById(11).Name);
        // An unknown id gives null rather than an exception.
        Assert.Null(LevelManager.GetLevelById(33));
        Chapter chapter = Assert.Single(LevelManager.GetChapters());
        Assert.Equal("First steps", chapter.Name);
        Assert.Equal(new ulong[] { 22, 11 }, chapter.LevelContainers.Select(container => container.GetMainLevel().LevelId));
    }

    [Fact]
    public void ProgressionSavedByPlayerProgressionLoadsBackTheSame()
    {
        Chapter chapter = CreateChapterWithLevels("Chapter 1", 1, 2, 3);
        ChapterLevelContainer first = chapter.LevelContainers[0], second = chapter.LevelContainers[1], third = chapter.LevelContainers[2];
        // The first level is completed with true as the third argument, which the assertions below
        // read as its challenge done. The second level is only unlocked, and the third is left
        // untouched.
        PlayerProgression.RegisterLevelCompletion(chapter, first, true);
        PlayerProgression.UnlockLevel(chapter, second);

        // Reading Save.sav again shows that the calls above wrote the file, not only memory.
        LoadProgressionAsAtAStart();

        Assert.True(File.Exists(Path.Combine(FileHelper.SaveDataPath, "Save.sav")));
        Assert.True(PlayerProgression.IsLevelFinished(chapter, first));
        Assert.True(PlayerProgression.IsLevelChallengeComplete(chapter, first));
        Assert.True(PlayerProgression.IsLevelUnlocked(chapter, second));
        Assert.False(PlayerProgression.IsLevelFinished(chapter, second));
        Assert.False(PlayerProgression.IsLevelUnlocked(chapter, third));
        PlayerProgression.Current.GetChallengeData(out int total, out int completed);
        // Three levels are in the chapter and one challenge was completed above, hence 3 and 1.
        Assert.Equal((3, 1), (total, completed));
    }

    [Fact]
    public void TransferCustomLevelsMovesTheCustomLevelsIntoTheSaveFolderAndRebuildsTheIndex()
    {
        string custom = Path.Combine(Application.streamingAssetsPath, "Editor/Custom");
        Directory.CreateDirectory(custom);
        WriteLevel(custom, "Shipped", 7);
        // Loaded only to get an InitManager instance; its private TransferCustomLevels is then
        // called by reflection.
        InitManager initManager = InitScene.Load();
        EngineLoop.Run(30);
        Assert.True(Directory.Exists(custom)); // Steam refuses: Start stops before TransferCustomLevels.

        typeof(InitManager).GetMethod("TransferCustomLevels", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(initManager, null);

        // After the transfer the source folder is gone, a copy sits in a .backup folder beside it,
        // and the level is under Custom Levels/Editor in the save data path.
        Assert.False(Directory.Exists(custom));
        Assert.True(File.Exists(Path.Combine(custom + ".backup", "Shipped.lvl")));
        Assert.True(File.Exists(Path.Combine(FileHelper.SaveDataPath, "Custom Levels/Editor/Shipped.lvl")));
        // In custom-levels mode the index finds id 7 in its new place.
        LevelManager.Mode = LevelManager.SourceMode.EditorCustomLevels;
        Assert.Equal("Shipped", LevelManager.GetLevelById(7).Name);
    }
}
