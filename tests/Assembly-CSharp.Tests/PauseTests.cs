using Framework.Inputs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SceneParts;

/// <summary>The pause of a level, played in the game scene that LevelCompletionTests builds.</summary>
public partial class LevelCompletionTests
{
    [Fact]
    public void EscapeInALevelShowsThePauseMenuAndEscapeAgainHidesIt()
    {
        var escape = ScriptableObject.CreateInstance<KeyboardInput>();
        escape.Setup(new KeyCode[0], KeyCode.Escape, ButtonInput.InputMode.Down, 1f);
        InputAsset inputs = InputSettings("General", "Escape", false, escape);
        Set(inputs.GetContext("General"), "isPersistant", true); // the General context is updated in every scene
        Resources.Register("Assets/InputSettings", inputs);
        Chapter chapter = ChapterWithOneLevel(7);
        (GameManager game, _) = PlayLevel(LevelManager.GetLevelById(7), chapter, settings => settings.HideObjective = true);
        GameCamera();
        var menu = (PauseMenu)Menu(typeof(PauseMenu), null);
        GameHud hud = GameHud.Instance;
        Set(hud, "pauseMenu", menu);
        EngineLoop.Run(3);

        (bool, bool, bool, bool) PressEscape()
        {
            Input.SetKey(KeyCode.Escape, true);
            EngineLoop.Frame();
            Input.SetKey(KeyCode.Escape, false);
            return (game.Paused, Get<Button>(menu, "continueButton").interactable, hud.DialoguesCanvas.enabled,
                Get<Animator>(menu, "animation").GetCurrentAnimatorStateInfo(0).IsName("Show"));
        }

        Assert.Equal((true, true, false, true), PressEscape());
        Assert.Equal((false, false, true, false), PressEscape());
    }

    /// <summary>The game scene's camera manager, with the effects and zoom that pausing and the tutorial screen switch.</summary>
    private static void GameCamera()
    {
        var camera = new GameObject("Camera");
        Create<CameraManager>("CameraManager", null, ("bloom", camera.AddComponent<UnityStandardAssets.ImageEffects.Bloom>()),
            ("noise", camera.AddComponent<UnityStandardAssets.ImageEffects.NoiseAndScratches>()), ("mainBlur", camera.AddComponent<UnityStandardAssets.ImageEffects.Blur>()),
            ("vhsEffect", camera.AddComponent<VhsEffect>()), ("zoom", camera.AddComponent<CameraZoom>()));
    }
}
