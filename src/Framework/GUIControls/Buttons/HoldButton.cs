/*
 * Runs a hold-to-confirm button. A press tweens the progress image's fill from startProgress to
 * endProgress over holdDuration. An early release or pointer exit pauses that tween, eases the
 * fill back to startProgress over resetDuration, and then raises onReset. Reaching the end fires
 * onComplete and sets complete, after which StartHolding and StopHolding return at once; only
 * OnAwake clears it. The holding flag stops a second press from stacking tweens and a stray
 * release from rewinding.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class HoldButton : BaseComponent, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    private enum FillOrigin
    {
        Bottom = 0,
        Top = 1,
        Right = 2,
        Left = 3
    }


    [SerializeField]
    private bool interactable = true;
    [SerializeField]
    private Image progress;
    [SerializeField]
    private Ease progressEaseType = Ease.OutCirc;
    [SerializeField]
    private Ease resetEaseType = Ease.Linear;


    [SerializeField, Range(0f, 1f)]
    private float startProgress;
    [SerializeField, Range(0f, 1f)]
    private float endProgress = 1f;
    [SerializeField]
    private float holdDuration = 0.5f;
    [SerializeField]
    private float resetDuration = 0.25f;
    [SerializeField]
    private UnityEvent onComplete;
    [SerializeField]
    private UnityEvent onReset;


    private Tween progressTween;
    private Tween rewindTween;
    private bool complete;
    private bool holding;


    public bool Interactable { get { return interactable; } set { interactable = value; } }


    protected override void OnAwake()
    {
        progress.type = Image.Type.Filled;
        progress.fillAmount = startProgress;
        complete = false;
    }


    public void StartHolding()
    {
        if (complete || holding) return;

        rewindTween.Pause();//In case it's already rewinding

        holding = true;
        // The getter yields startProgress, not the current fill, so pressing during a rewind
        // restarts the fill from the start value.
        progressTween = DOTween.To(() => startProgress, SetProgress, endProgress, holdDuration)
            .SetEase(progressEaseType)
            .SetUpdate(true)//Make it work even when game is paused
            .OnComplete(() =>
            {
                progress.fillAmount = endProgress;//In case duration is 0
                complete = true;
                holding = false;
                onComplete.Invoke();
            });
    }

    public void StopHolding()
    {
        if (complete || !holding) return;

        progressTween.Pause();
        holding = false;
        // Starts from the current fill, so a release at 0.7 eases from 0.7 to startProgress over
        // the full resetDuration.
        rewindTween = DOTween.To(GetProgress, SetProgress, startProgress, resetDuration)
            .SetEase(resetEaseType)
            .SetUpdate(true)//Make it work even when game is paused
            .OnComplete(onReset.Invoke);//Call onReset when tween ends
    }


    private float GetProgress()
    {
        return progress.fillAmount;
    }

    private void SetProgress(float amount)
    {
        progress.fillAmount = amount;
    }


    /// <summary>
    /// Only these pointer handlers check interactable; direct calls to StartHolding or StopHolding
    /// ignore it.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (interactable)
        {
            StartHolding();
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (interactable)
        {
            StopHolding();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (interactable)
        {
            StopHolding();
        }
    }
}
