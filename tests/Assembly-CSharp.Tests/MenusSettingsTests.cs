/*
 * Tests game-wide settings and menus: save-then-load round trips for GameSettings and for input
 * bindings through InputManager, scene changes through SceneLoader carrying parameters, chapter
 * buttons on MainMenu that follow player progression, and saved brightness and gamma reaching the
 * settings menu's contrast effect. Helpers build chapters, chapter buttons with their parts wired,
 * keyboard inputs, and the public child objects a menu expects.
 */
using System;
using System.Linq;
using System.Reflection;
using Framework.Inputs;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static SceneParts;

public class MenusSettingsTests : EngineTest
{
    [Fact]
    public void SettingsSavedByGameSettingsLoadBackTheSame()
    {
        // Loaded first so Current holds settings to edit.
        GameSettings.Load();
        GameSettings.Current.Language = "French";
        GameSettings.Current.MusicVolume = 0.3f;
        GameSettings.Current.FullScreen = false;
        GameSettings.Current.ColorblindRed = new Color(0.5f, 0.25f, 0f, 1f);
        GameSettings.Current.Bloom = true;
        GameSettings.Save(false);

        // Reloading replaces Current from what was saved, so the assertions below check the stored
        // values, not the in-memory edits.
        GameSettings.Load();

        Assert.Equal("French", GameSettings.Current.Language);
        Assert.Equal(0.3f, GameSettings.Current.MusicVolume);
        Assert.False(GameSettings.Current.FullScreen);
        Assert.Equal(new Color(0.5f, 0.25f, 0f, 1f), GameSettings.Current.ColorblindRed);
        Assert.True(GameSettings.Current.Bloom);
    }

    [Fact]
    public void InputBindingsSavedByInputJsonSerializerLoadBackTheSame()
    {
        // Registers an input asset with a Game context whose Rotate action is bound to R.
        Resources.Register("Assets/InputSettings", InputSettings("Game", "Rotate", true, Key(KeyCode.R)));
        UserAction rotate = InputManager.Instance.GetContext("Game").GetAction("Rotate");
        // Bindings go in slots 0 and 1; slot 0 has a modifier.
        rotate.SetInput(Key(KeyCode.T, KeyCode.LeftControl), 0);
        rotate.SetInput(Key(KeyCode.Y), 1);
        InputManager.Instance.SaveInputs();

        // Reset before loading, so bindings seen afterwards come from the saved data.
        rotate.Reset();
        InputManager.Instance.LoadInputs();

        // ToString gives any modifiers, then the key, joined by "+".
        Assert.Equal(new[] { "LeftControl+T", "Y" }, rotate.Inputs.Select(input => input.ToString()));
    }

    [Fact]
    public void LoadNextSceneHandsItsParametersAndLoadPreviousSceneReturns()
    {
        SceneManager.LoadScene("MainMenuScene");
        // Registered after the main menu loads; it stands in for the loading screen's animation
        // event whenever the loading scene arrives.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name == "LoadingScene")
                SceneLoader.Instance.ReadyToLoad(); // the loading screen's animation event
        };

        SceneLoader.Instance.LoadNextScene("LevelMenuScene", new LoadingParameters(),
            Parameters.Set("chapter", "Chapter 2"), Parameters.Set("tab", 3));
        // Ten frames for the load through the loading scene to finish.
        EngineLoop.Run(10);

        Assert.Equal("LevelMenuScene", SceneManager.GetActiveScene().name);
        Assert.Equal("Chapter 2", SceneLoader.Instance.CurrentSceneParams.GetValue<string>("chapter"));

        SceneNavigation.LoadMainMenu();
        EngineLoop.Run(10);

        Assert.Equal("MainMenuScene", SceneManager.GetActiveScene().name);
        // The tab parameter given with the first load is expected back after returning to the main
        // menu.
        Assert.Equal(3, SceneLoader.Instance.CurrentSceneParams.GetValue<int>("tab"));
    }

    [Fact]
    public void MainMenuUnlocksTheChaptersPlayerProgressionUnlocks()
    {
        // Deleting every existing chapter leaves only the four made here.
        LevelManager.Mode = LevelManager.SourceMode.OfficialLevels;
        foreach (Chapter old in LevelManager.GetChapters().ToList())
            LevelManager.DeleteChapter(old);
        Chapter[] chapters = { CreateChapter("Chapter 1", true), CreateChapter("Chapter 2", true),
            CreateChapter("Chapter 3", true), CreateChapter("Chapter 4", false) };
        // Unlocks the first level of the second chapter; the third stays locked and the fourth is
        // hidden.
        PlayerProgression.UnlockLevel(chapters[1], chapters[1].FirstLevel);
        ChapterButton[] buttons = Enumerable.Range(0, 4).Select(i => CreateChapterButton()).ToArray();

        var menuObject = new GameObject("MainMenu");
        // Inactive while chapterButtons is set, so MainMenu starts with the buttons already in
        // place.
        menuObject.SetActive(false);
        Set(menuObject.AddComponent<MainMenu>(), "chapterButtons", buttons);
        menuObject.SetActive(true);
        EngineLoop.Frame();

        // the first chapter is always open; a hidden chapter's button is hidden
        Assert.Equal(new[] { true, true, false, false },
            buttons.Select(b => Get<Button>(b, "button").interactable));
        Assert.False(buttons[3].gameObject.activeSelf);
    }

    [Fact]
    public void SavedBrightnessAndGammaReachTheContrastEffectWhenTheSettingsMenuOpens()
    {
        GameSettings.Load();
        GameSettings.Current.Brightness = 1.2f;
        GameSettings.Current.Gamma = 0.8f;
        GameSettings.Save(false);
        GameSettings.Load();

        // PublicParts supplies a new object for each public GameObject or Component field of the
        // menu.
        var menu = (GameSettingsGui)Menu(typeof(GameSettingsGui), null, PublicParts(typeof(GameSettingsGui)));
        EngineLoop.Frame();

        Assert.Equal(1.2f, menu.ContrastEnhance.brightness);
        Assert.Equal(0.8f, menu.ContrastEnhance.gammaCorrection);
    }

    /// <summary>The menu prefab's controls and effects that the menu holds in public fields, each on a child of its own.</summary>
    private static (string, object)[] PublicParts(Type type)
    {
        // Takes public instance fields of type GameObject or of a Component type and leaves all
        // others out.
        return type.GetFields(BindingFlags.Instance | BindingFlags.Public)
            .Where(field => field.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(field.FieldType))
            .Select(field =>
            {
                var child = new GameObject(field.Name);
                // A GameObject field gets the new object itself; a component field gets a
                // component of the field's exact type added to it.
                return (field.Name, field.FieldType == typeof(GameObject) ? child : (object)child.AddComponent(field.FieldType));
            })
            .ToArray();
    }

    private static Chapter CreateChapter(string name, bool visible)
    {
        Chapter chapter = LevelManager.CreateChapter(name);
        chapter.AddLevelContainer();
        chapter.Visible = visible;
        LevelManager.SaveChapter(chapter);
        // Returns the chapter read back by name, so callers hold what was saved, not the object
        // just built.
        return LevelManager.GetChapterByName(name);
    }

    private static ChapterButton CreateChapterButton()
    {
        var go = new GameObject("ChapterButton");
        // Inactive while its button, images and light are set, so the ChapterButton starts with
        // them in place.
        go.SetActive(false);
        var chapterButton = go.AddComponent<ChapterButton>();
        Set(chapterButton, "button", go.AddComponent<Button>());
        Set(chapterButton, "buttonImage", go.AddComponent<Image>());
        Set(chapterButton, "spotImage", new GameObject("Spot").AddComponent<Image>());
        Set(chapterButton, "spotlight", new GameObject("Spotlight").AddComponent<Light>());
        go.SetActive(true);
        return chapterButton;
    }

    private static KeyboardInput Key(KeyCode key, params KeyCode[] modifiers)
    {
        var input = ScriptableObject.CreateInstance<KeyboardInput>();
        input.Setup(modifiers, key, ButtonInput.InputMode.Down, 1f);
        return input;
    }
}
