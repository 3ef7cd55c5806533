using System;
using System.IO;
using UnityEngine;
using Xunit;

public class EditorLevelsTests : EngineTest, IDisposable
{
    private readonly EditorTests scene;

    public EditorLevelsTests()
    {
        scene = new EditorTests(); // the editor scene, level folders and Steam, as EditorTests sets them up
    }

    void IDisposable.Dispose()
    {
        ((IDisposable)scene).Dispose();
    }

    [Fact]
    public void ANewLevelKeepsItsIdThroughSaveRefreshSaveAsAndReload()
    {
        LevelEditorManager editor = scene.OpenEditor("new_level", new LevelLoaderManager.NewLevelParams("Meadow", 10, 10, Vector3.one));
        ulong id = editor.CurrentLevel.Id;
        editor.SaveLevel();
        LevelManager.LevelIndex.Refresh();
        Assert.Equal(id, LevelManager.GetLevelByName("Meadow").Id);

        // Save As, as RenameLevelMenu does it, then the copy opened as it opens it, then reloaded as LevelEditorManager.ReloadLevel does
        Assert.True(LevelManager.SaveLevelAs(editor.CurrentLevel, "Meadow copy", true));
        editor = scene.OpenEditor("level", LevelManager.GetLevelByName("Meadow copy"));
        scene.OpenEditor("level", editor.CurrentLevel);

        Assert.Equal(id, LevelManager.GetLevelByName("Meadow").Id);
        Assert.True(File.Exists(Path.Combine(LevelManager.CurrentLevelsPath, "Meadow copy.lvl")));
    }

    [Fact]
    public void ALevelFileWithoutMetadataGetsOneWithItsIndexedIdAndKeepsIt()
    {
        string folder = LevelManager.CurrentLevelsPath;
        Serializer.SerializeObjectToFile(Path.Combine(folder, "Dune.lvl"), new SerializableLevel("Dune", null, null, null), null, false, true);

        LevelManager.LevelIndex.Refresh();
        ulong id = LevelManager.GetLevelByName("Dune").Id;
        Assert.Equal(id, Serializer.DeserializeObjectFromFile<LevelMetadata>(Path.Combine(folder, "Dune.lvlm")).Id);

        LevelManager.LevelIndex.Refresh();
        Assert.Equal(id, LevelManager.GetLevelByName("Dune").Id);
    }
}
