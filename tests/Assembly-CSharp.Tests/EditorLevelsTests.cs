using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SOLVAZO.LevelEditor;
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SceneParts;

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

    [Fact]
    public void AChapterMadeInTheChapterEditorIsSavedAmongTheUsersChaptersAndListedForPublishing()
    {
        ulong[] ids = new[] { "Meadow", "Bridge", "Finale" }.Select(name => LevelManager.CreateLevel(name).Id).ToArray();
        I2.Loc.LocalizationManager.SetTermTranslation("Chapters/Title", "English", "Title"); // a term of the category its text menus offer
        var scene = new GameObject("EditorEditChapterScene");
        scene.SetActive(false); // the menu awakes once the test has set what the scene holds
        var menu = (EditChapterMenu)Menu(typeof(EditChapterMenu), scene.transform);
        foreach (LocalizableStringMenu text in menu.GetComponentsInChildren<LocalizableStringMenu>(true))
            Set(text, "category", "Chapters");
        Get<Dropdown>(menu, "sourceDropdown").AddOptions(new List<string> { "My levels", "Official levels" });
        scene.SetActive(true);
        EngineLoop.Run(2);

        Get<Button>(menu, "addChapterButton").onClick.Invoke();
        var chapters = Get<ListView>(menu, "chapterList");
        chapters.Select(chapters.DataSource.IndexOf("New Chapter"));
        Get<InputField>(Get<LocalizableStringMenu>(menu, "chapterTitleMenu"), "contentField").text = "Spring";
        TreeView tree = Get<TreeView>(menu, "levelTree");
        foreach (string level in new[] { "Meadow", "Bridge" })
        {
            tree.DeselectCurrent();
            Get<Button>(menu, "addLevelButton").onClick.Invoke(); // a new level slot, selected, then the list of levels to put in it
            tree.Select(tree.Nodes.Last());
            Get<Button>(menu, "addLevelButton").onClick.Invoke();
            Get<ListView>(menu, "levelMenu").Select(Get<ListView>(menu, "levelMenu").DataSource.IndexOf(level));
        }
        Get<Toggle>(menu, "playEndCutsceneToggle").isOn = true;
        var cutscene = Get<Dropdown>(menu, "cutsceneDropdown");
        cutscene.value = cutscene.options.FindIndex(option => option.text == "Finale");
        Get<Button>(menu, "saveChapterButton").onClick.Invoke();

        string folder = LevelManager.GetChaptersPath(LevelManager.SourceMode.EditorCustomLevels);
        Chapter saved = Serializer.DeserializeObjectFromFile<Chapter>(Path.Combine(folder, "New Chapter.chp"));
        Assert.Equal("Spring", saved.Title.Content);
        Assert.Equal(ids.Take(2), saved.LevelContainers.Select(container => container.GetMainLevel().LevelId));
        Assert.Equal(ids[2], saved.EndCutscene.LevelId);
        var publish = (PublishChapterMenu)Menu(typeof(PublishChapterMenu), null);
        EngineLoop.Run(2);
        Assert.Equal(new[] { "New Chapter" }, Get<ListView>(publish, "chapterList").DataSource);
    }

    [Fact]
    public void ALevelMenuByIdLeftOnItsEmptyEntryGivesNoLevel()
    {
        LevelManager.CreateLevel("Meadow");
        ulong levelId = 0; // no level chosen: the menu shows its empty entry

        UiHelper.LevelListMenu(ref levelId, "Level", "level", "None");

        Assert.Equal(0ul, levelId);
    }
}
