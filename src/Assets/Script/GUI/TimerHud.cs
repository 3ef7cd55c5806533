/*
 * Singleton countdown display. StartCountdown stores the time, the callback and four starting
 * ticks, then shows the HUD. LateUpdate subtracts frame time while the HUD is active, started and
 * not completed, and acts once per whole-second change. Each step may recolor, pick a sound and
 * pulse the text. At zero it marks completion and calls the callback once. StopCountdown drops the
 * callback and hides the HUD.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TimerHud : ComponentSingleton<TimerHud>, IUiActivable
{
	[SerializeField]
	private CanvasGroup group;

	[SerializeField]
	private Animator animator;

	[SerializeField]
	private TextMeshProUGUI timerText;

	[SerializeField]
	private Image timerIcon;

	[SerializeField]
	private SoundPlayer soundPlayer;

	[SerializeField]
	private Color timeLeftColor1;

	[SerializeField]
	private Color timeLeftColor2;

	[SerializeField]
	private float timeLeftThreshold1;

	[SerializeField]
	private float timeLeftThreshold2;

	[SerializeField]
	private FMODAsset thresholdSound1;

	[SerializeField]
	private FMODAsset thresholdSound2;

	[SerializeField]
	private FMODAsset endSound;

	private float timeLeft;

	private int lastRoundedTime;

	private bool started;

	private bool completed;

	private Action onComplete;

	private int startSoundsCounter;

	private Vector3 startScale;

	private bool destroyed;

	public bool IsActive { get; private set; }

	protected override void OnCreate()
	{
		// IsActive must be true first, or Hide(false) would skip; SetHidden starts the HUD hidden
		// without animating.
		IsActive = true;
		Hide(false);
		startScale = timerText.transform.localScale;
	}

	private void LateUpdate()
	{
		if (!IsActive || !started || completed)
		{
			return;
		}
		timeLeft -= Time.deltaTime;
		// Example: 4.2 seconds left rounds up to 5; once below 4 it becomes 4 and the step below
		// runs.
		int roundedTime = (int)MathHelper.CeilTo(timeLeft, 1f);
		if (roundedTime != lastRoundedTime)
		{
			bool playAnimation = false;
			// Threshold 2 is tested first, so when both thresholds are met its color and sound
			// win.
			if (timeLeft <= timeLeftThreshold2)
			{
				timerText.color = timeLeftColor2;
				timerIcon.color = timeLeftColor2;
				soundPlayer.Sound = thresholdSound2;
				playAnimation = true;
			}
			else if (timeLeft <= timeLeftThreshold1)
			{
				timerText.color = timeLeftColor1;
				timerIcon.color = timeLeftColor1;
				soundPlayer.Sound = thresholdSound1;
				playAnimation = true;
			}
			else if (startSoundsCounter > 0)
			{
				soundPlayer.Sound = thresholdSound1;
				startSoundsCounter--;
				playAnimation = true;
			}
			if (timeLeft > 0f)
			{
				timerText.text = Timer.FormatTime(roundedTime);
			}
			else
			{
				completed = true;
				timerText.text = Timer.FormatTime(0f);
				if (onComplete != null)
				{
					onComplete();
				}
				// Assigned after the branches, so if this step pulses, the end sound is the one
				// played.
				soundPlayer.Sound = endSound;
			}
			if (playAnimation)
			{
				PlayTextAnimation();
			}
			lastRoundedTime = roundedTime;
		}
	}

	public void StartCountdown(float countdown, Action completeCallback)
	{
		startSoundsCounter = 4;
		onComplete = completeCallback;
		timeLeft = countdown;
		started = true;
		completed = false;
		timerText.text = Timer.FormatTime(timeLeft);
		Show();
	}

	private void PlayTextAnimation()
	{
		soundPlayer.Play();
		// Pulses to 1.25 times the scale saved at creation in 0.075 s, then back in 0.1 s.
		timerText.transform.DOScale(startScale * 1.25f, 0.075f).SetEase(Ease.InCubic).OnComplete(delegate
		{
			timerText.transform.DOScale(startScale, 0.1f).SetEase(Ease.InCubic);
		});
	}

	public void StopCountdown()
	{
		started = false;
		timeLeft = 0f;
		onComplete = null;
		Hide();
	}

	public void Show()
	{
		group.alpha = 1f;
		if (!IsActive)
		{
			animator.Play("Show");
			IsActive = true;
		}
	}

	public void Hide()
	{
		Hide(true);
	}

	public void Hide(bool animate)
	{
		if (IsActive && !destroyed)
		{
			animator.Play(animate ? "Hide" : "SetHidden");
			IsActive = false;
		}
	}

	private void OnDestroy()
	{
		destroyed = true;
	}
}
