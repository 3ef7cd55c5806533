using System;
using System.Linq;
using System.Reflection;
using Framework.Inputs;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenusSettingsTests : EngineTest
{
    [Fact]
    public void SettingsSavedByGameSettingsLoadBackTheSame()
    {
        GameSettings.Load();
        GameSettings.Current.Language = "French";
        GameSettings.Current.MusicVolume = 0.3f;
        GameSettings.Current.FullScreen = false;
        GameSettings.Current.ColorblindRed = new Color(0.5f, 0.25f, 0f, 1f);
        GameSettings.Current.Bloom = true;
        GameSettings.Save(false);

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
        Resources.Register("Assets/InputSettings", CreateInputAsset("Game", "Rotate", Key(KeyCode.R)));
        UserAction rotate = InputManager.Instance.GetContext("Game").GetAction("Rotate");
        rotate.SetInput(Key(KeyCode.T, KeyCode.LeftControl), 0);
        rotate.SetInput(Key(KeyCode.Y), 1);
        InputManager.Instance.SaveInputs();

        rotate.Reset();
        InputManager.Instance.LoadInputs();

        Assert.Equal(new[] { "LeftControl+T", "Y" }, rotate.Inputs.Select(input => input.ToString()));
    }

    [Fact]
    public void LoadNextSceneHandsItsParametersAndLoadPreviousSceneReturns()
    {
        SceneManager.LoadScene("MainMenuScene");
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name == "LoadingScene")
                SceneLoader.Instance.ReadyToLoad(); // the loading screen's animation event
        };

        SceneLoader.Instance.LoadNextScene("LevelMenuScene", new LoadingParameters(),
            Parameters.Set("chapter", "Chapter 2"), Parameters.Set("tab", 3));
        EngineLoop.Run(10);

        Assert.Equal("LevelMenuScene", SceneManager.GetActiveScene().name);
        Assert.Equal("Chapter 2", SceneLoader.Instance.CurrentSceneParams.GetValue<string>("chapter"));

        SceneNavigation.LoadMainMenu();
        EngineLoop.Run(10);

        Assert.Equal("MainMenuScene", SceneManager.GetActiveScene().name);
        Assert.Equal(3, SceneLoader.Instance.CurrentSceneParams.GetValue<int>("tab"));
    }

    [Fact]
    public void MainMenuUnlocksTheChaptersPlayerProgressionUnlocks()
    {
        LevelManager.Mode = LevelManager.SourceMode.OfficialLevels;
        foreach (Chapter old in LevelManager.GetChapters().ToList())
            LevelManager.DeleteChapter(old);
        Chapter[] chapters = { CreateChapter("Chapter 1", true), CreateChapter("Chapter 2", true),
            CreateChapter("Chapter 3", true), CreateChapter("Chapter 4", false) };
        PlayerProgression.UnlockLevel(chapters[1], chapters[1].FirstLevel);
        ChapterButton[] buttons = Enumerable.Range(0, 4).Select(i => CreateChapterButton()).ToArray();

        var menuObject = new GameObject("MainMenu");
        menuObject.SetActive(false);
        Hand(menuObject.AddComponent<MainMenu>(), "chapterButtons", buttons);
        menuObject.SetActive(true);
        EngineLoop.Frame();

        // the first chapter is always open; a hidden chapter's button is hidden
        Assert.Equal(new[] { true, true, false, false },
            buttons.Select(b => Get<Button>(b, "button").interactable));
        Assert.False(buttons[3].gameObject.activeSelf);
    }

    private static Chapter CreateChapter(string name, bool visible)
    {
        Chapter chapter = LevelManager.CreateChapter(name);
        chapter.AddLevelContainer();
        chapter.Visible = visible;
        LevelManager.SaveChapter(chapter);
        return LevelManager.GetChapterByName(name);
    }

    private static ChapterButton CreateChapterButton()
    {
        var go = new GameObject("ChapterButton");
        go.SetActive(false);
        var chapterButton = go.AddComponent<ChapterButton>();
        Hand(chapterButton, "button", go.AddComponent<Button>());
        Hand(chapterButton, "buttonImage", go.AddComponent<Image>());
        Hand(chapterButton, "spotImage", new GameObject("Spot").AddComponent<Image>());
        Hand(chapterButton, "spotlight", new GameObject("Spotlight").AddComponent<Light>());
        go.SetActive(true);
        return chapterButton;
    }

    private static KeyboardInput Key(KeyCode key, params KeyCode[] modifiers)
    {
        var input = ScriptableObject.CreateInstance<KeyboardInput>();
        input.Setup(modifiers, key, ButtonInput.InputMode.Down, 1f);
        return input;
    }

    private static InputAsset CreateInputAsset(string contextName, string actionName, BaseInput input)
    {
        var action = new UserAction();
        Hand(action, "name", actionName);
        Hand(action, "rebindable", true);
        action.Inputs.Add(input);
        var context = new Context();
        Hand(context, "name", contextName);
        Call(Get<object>(context, "actions"), "Add", actionName, action);

        var asset = ScriptableObject.CreateInstance<InputAsset>();
        object configs = Get<object>(asset, "configs");
        Type contextsType = configs.GetType().BaseType.GetGenericArguments()[1];
        object contexts = Activator.CreateInstance(contextsType, true);
        Call(contexts, "Add", contextName, context);
        Call(configs, "Add", InputManager.DefaultConfigName, contexts);
        return asset;
    }

    private static FieldInfo Field(Type type, string name)
    {
        for (; type != null; type = type.BaseType)
        {
            FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (field != null)
                return field;
        }
        throw new MissingFieldException(name);
    }

    private static void Hand(object target, string name, object value) => Field(target.GetType(), name).SetValue(target, value);

    private static T Get<T>(object target, string name) => (T)Field(target.GetType(), name).GetValue(target);

    private static void Call(object target, string method, params object[] args) => target.GetType().GetMethod(method).Invoke(target, args);
}
