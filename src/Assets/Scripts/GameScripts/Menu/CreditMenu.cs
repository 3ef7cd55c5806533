/*
 * Scrolls the credits upward at a fixed speed, then fades the text out and the logo in. Start
 * switches input to the cutscene context; Update reports credit time whenever the timer is
 * complete, and Skip returns to the main menu without loading screen or music.
 */
using System.Collections;
using DG.Tweening;
using Framework;
using Framework.Inputs;
using TMPro;
using UnityEngine;
using Time = UnityEngine.Time;

public class CreditMenu : BaseComponent
{
    [SerializeField] private TextAsset creditText = null;
    [SerializeField] private float scrollSpeed;
    [SerializeField] private TextMeshProUGUI text = null;
    [SerializeField] private RectTransform container = null;
    [SerializeField] private CanvasGroup logo;
    [SerializeField] private CanvasGroup textGroup;
    [SerializeField] private Timer checkTimer;

    [SerializeField, InputContextChooser]
    private string cutsceneInputs;

    protected override void OnCreate()
    {
        checkTimer.Start();
        text.text = creditText.text;

    }

    private IEnumerator Start()
    {
        InputManager.Instance.SetCurrentContext(cutsceneInputs);

        // Waits a frame so text.bounds is measured after the text set in OnCreate has been laid
        // out.
        yield return Wait.ForEndOfFrame;
        // Scroll distance is the text height plus two screen heights; a 3000-unit text on a 1080
        // screen gives 5160. With SetSpeedBased, scrollSpeed is units per second, not a duration.
        var containerHeight = text.bounds.size.y + Screen.height * 2;
        container.DOAnchorPosY(containerHeight, scrollSpeed)
            .SetEase(Ease.Linear)
            .SetSpeedBased()
            .OnComplete(() =>
            {
                textGroup.DOFade(0, 1);
                logo.DOFade(1, 1);
            });
    }

    private void Update()
    {
        if (checkTimer.IsComplete())
        {
            AchievementStats.AddCreditTime();
        }
    }

    public void Skip()
    {
        SceneLoader.Instance.LoadNextScene("MainMenuScene", new LoadingParameters()
        {
            ShowLoading = false,
            StopTime = false,
            PlayMusic = false,
        });
    }
}
