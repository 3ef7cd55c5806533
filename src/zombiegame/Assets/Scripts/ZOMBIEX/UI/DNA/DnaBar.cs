/*
 * Shows the player's DNA as two sliders and a current/max label, and previews the cost of an
 * action before it is paid. Start subscribes to MutationSelector's consume and gain events and
 * draws the current values without animation. Each later event tweens both sliders to the new
 * amount. PreviewConsumeDna and ResetPreview move only the main slider, so its gap to the consume
 * slider shows the cost. They are ignored while a consume or gain tween runs, and all updates stop
 * once SetInfinite is called.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DnaBar : ComponentSingleton<DnaBar>
{
    private MutationSelector selector { get => ComponentSingleton<MutationSelector>.Instance; }

    public float AnimationDuration = 0.25f;

    [SerializeField]
    public Slider MainSlider;
    [SerializeField]
    public Slider ConsumeSlider;
    [SerializeField]
    public TMPro.TextMeshProUGUI ValueLabel;
    [SerializeField]
    public Image infinity;
    /// <summary>
    /// The active preview and reset tweens; each new preview or reset kills both before starting
    /// its own.
    /// </summary>
    private Tweener previewTween;
    private Tweener resetTween;
    /// <summary>
    /// Set by PreventTweens when a consume or gain tween starts and cleared by whichever of those
    /// tweens completes first; while set, previews and resets are ignored.
    /// </summary>
    private bool preventTween;
    private bool isInfinite = false;

    /// <inheritdoc />
    protected override void OnCreate()
    {
        infinity.gameObject.SetActive(false);
    }

    protected void Start()
    {
        MutationSelector.OnConsumeDna += TweenConsumeDna;
        MutationSelector.OnGainDna += TweenGainDna;

        // The first draw is instant, so the bar does not animate up from empty when the scene
        // starts.
        GainDna(selector.Dna, selector.DnaMax, false);
    }

    private void ConsumeDna(int currentDna, int maxDna, bool useTween)
    {    
        if(isInfinite)
        {
            return;
        }
          
        UpdateMainSlider(currentDna, maxDna, useTween);
        UpdateConsumeSlider(currentDna, maxDna, useTween);

        UpdateLabel(currentDna, maxDna);
    }

    private void GainDna(int currentDna, int maxDna, bool useTween)
    {
        if (isInfinite)
        {
            return;
        }
        UpdateMainSlider(currentDna, maxDna, useTween);
        UpdateConsumeSlider(currentDna, maxDna, useTween);

        UpdateLabel(currentDna, maxDna);
    }

    public void PreviewConsumeDna(int currentDna, int maxDna, int cost)
    {
        if (preventTween || isInfinite)
        {
            return;
        }

        // E.g. 10 of 20 DNA with a cost of 3 tweens the main slider to 7, while the consume slider
        // stays at 10.
        var previewDna = currentDna - cost;
        
        MainSlider.maxValue = maxDna;
        MainSlider.minValue = 0;

        resetTween.Kill();
        previewTween.Kill();

        // SetUpdate(true) lets the tween ignore Time.timeScale, so it still plays while the time
        // scale is zero.
        previewTween = DOTween.To(
            () => MainSlider.value,
            x => MainSlider.value = x,
            previewDna,
            AnimationDuration)
            .SetUpdate(true);
    }

    public void SetInfinite()
    {
        isInfinite = true;
        // A max of 1 with a value of 1 keeps the main slider full whatever the DNA amount.
        MainSlider.maxValue = 1;
        MainSlider.value = MainSlider.maxValue;
        ValueLabel.gameObject.SetActive(false);
        infinity.gameObject.SetActive(true);
    }

    public void ResetPreview(int currentDna, int maxDna)
    {
        if (preventTween || isInfinite)
        {
            return;
        }
        MainSlider.maxValue = maxDna;
        MainSlider.minValue = 0;

        previewTween.Kill();
        resetTween.Kill();

        resetTween = DOTween.To(
            () => MainSlider.value,
            x => MainSlider.value = x,
            currentDna,
            AnimationDuration)
            .SetUpdate(true);
    }

    #region events
    private void TweenConsumeDna(int currentDna, int maxDna, int prevDna)
    {
        ConsumeDna(currentDna, maxDna, useTween: true);
    }

    private void TweenGainDna(int currentDna, int maxDna, int prevDna)
    {
        GainDna(currentDna, maxDna, useTween: true);
    }
    #endregion

    #region private
    private void UpdateLabel(int currentDna, int maxDna)
    {
        if (isInfinite)
        {
            return;
        }
        ValueLabel.text = $"{currentDna}/{maxDna}";
    }

    private void UpdateMainSlider(int value, int maxDna, bool useTween)
    {
        MainSlider.maxValue = maxDna;
        MainSlider.minValue = 0;

        if (useTween)
        {
            PreventTweens();

            DOTween.To(
                () => MainSlider.value,
                x => MainSlider.value = x,
                value,
                AnimationDuration)
                .OnComplete(() => preventTween = false)
                .SetUpdate(true);
        }
        else
        {
            MainSlider.value = value;
        }
    }

    /// <summary>
    /// tweenDelay delays only the consume slider's tween; every shown call passes the default 0.
    /// </summary>
    private void UpdateConsumeSlider(int value, int maxDna, bool useTween = false, float tweenDelay = 0)
    {
        ConsumeSlider.maxValue = maxDna;
        ConsumeSlider.minValue = 0;

        if (useTween)
        {
            PreventTweens();
            
            DOTween.To(
                () => ConsumeSlider.value,
                x => ConsumeSlider.value = x,
                value,
                AnimationDuration)
                .OnComplete(() => preventTween = false)
                .SetUpdate(true)
                .SetDelay(tweenDelay);
        }
        else
        {
            ConsumeSlider.value = value;
        }
    }

    private void PreventTweens()
    {
        // Pausing the preview and reset tweens keeps them from writing MainSlider.value while the
        // consume or gain tween animates it.
        preventTween = true;
        resetTween.Pause();
        previewTween.Pause();
        resetTween = null;
        previewTween = null;
    }
    #endregion

    /// <inheritdoc />
    private void OnDestroy()
    {
        // Removing the handlers from the static events keeps them from calling into a destroyed
        // bar.
        MutationSelector.OnConsumeDna -= TweenConsumeDna;
        MutationSelector.OnGainDna -= TweenGainDna;
    }
}
