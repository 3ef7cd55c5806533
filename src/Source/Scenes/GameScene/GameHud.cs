using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-game HUD: the canvases the game spawns its ui in, the HUD panels and the info text.
/// </summary>
public class GameHud : ComponentSingleton<GameHud>
{
    public Canvas ScreenSpaceCanvas;
    public Canvas WorldSpaceCanvas;
    public Canvas DialoguesCanvas;
    public CanvasScaler CanvasScaler;

    public MutationHud MutationHud;
    public ObjectiveHud ObjectiveHud;
    public TimeHud TimeHud;
    public HealthBar HealthBar;

    [SerializeField]
    private CanvasGroup hudGroup;

    [SerializeField]
    private TextMeshProUGUI infoText;

    [SerializeField]
    private PauseMenu pauseMenu;

    private bool hidden;
    private bool levelEnding;

    protected override void OnCreate()
    {
        GameManager.OnChangePause += OnPause;
    }

    private void OnDestroy()
    {
        if (!ApplicationClosing)
            GameManager.OnChangePause -= OnPause;
    }

    private void OnPause(bool paused)
    {
        pauseMenu.ShowPause(paused);
    }

    public void ShowHud()
    {
        if (levelEnding)
            return;

        hidden = false;
        UpdateVisibility();
    }

    public void HideHud()
    {
        hidden = true;
        UpdateVisibility();
    }

    public void ToggleHud()
    {
        if (hidden)
            ShowHud();
        else
            HideHud();
    }

    /// <summary>
    /// Stops the HUD from being used once the level is ending.
    /// </summary>
    public void PrepareLevelEnd()
    {
        levelEnding = true;

        if (hudGroup != null)
        {
            hudGroup.interactable = false;
            hudGroup.blocksRaycasts = false;
        }

        SetInfoText(string.Empty);
    }

    /// <summary>
    /// Hides every game canvas so the end screens are shown alone.
    /// </summary>
    public void HideUiForLevelEnd()
    {
        HideHud();

        if (ScreenSpaceCanvas != null)
            ScreenSpaceCanvas.enabled = false;

        if (WorldSpaceCanvas != null)
            WorldSpaceCanvas.enabled = false;

        if (DialoguesCanvas != null)
            DialoguesCanvas.enabled = false;
    }

    public void SetInfoText(string text)
    {
        if (infoText == null)
            return;

        infoText.text = text;
        infoText.gameObject.SetActive(!string.IsNullOrEmpty(text));
    }

    private void UpdateVisibility()
    {
        if (hudGroup != null)
        {
            hudGroup.alpha = hidden ? 0 : 1;
            hudGroup.interactable = !hidden && !levelEnding;
            hudGroup.blocksRaycasts = !hidden && !levelEnding;
        }
    }
}
