/*
 * Holds the game's canvases and HUD parts, opens or closes the pause menu when the pause changes,
 * and hides or shows the HUD group. PrepareLevelEnd makes the group non-interactive for the rest
 * of the level and clears the info text. HideUiForLevelEnd then hides the group and disables all
 * three canvases.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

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
        // After PrepareLevelEnd, this returns early, so a later call, such as the one from ending
        // a cutscene, cannot bring the HUD back.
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

    public void PrepareLevelEnd()
    {
        levelEnding = true;
        hudGroup.interactable = false;
        hudGroup.blocksRaycasts = false;

        SetInfoText(string.Empty);
    }

    public void HideUiForLevelEnd()
    {
        HideHud();
        ScreenSpaceCanvas.enabled = false;
        WorldSpaceCanvas.enabled = false;
        DialoguesCanvas.enabled = false;
    }

    public void SetInfoText(string text)
    {
        infoText.text = text;
        // Null or empty text hides the info label.
        infoText.gameObject.SetActive(!string.IsNullOrEmpty(text));
    }

    private void UpdateVisibility()
    {
        hudGroup.alpha = hidden ? 0 : 1;
        // Input needs the HUD to be both shown and not ending, so hiding and then showing before
        // the level end restores it.
        hudGroup.interactable = !hidden && !levelEnding;
        hudGroup.blocksRaycasts = !hidden && !levelEnding;
    }
}
