/*
 * Time-scale controls and level clock. OnCreate subscribes to pause and timescale-change events.
 * Each timescale change updates the VHS camera effect, the change sound or SFX pitch, and the
 * speed toggles. Button handlers change TimeManager only when the game isn't paused and the HUD is
 * active, then broadcast the resulting scale through OnUserChangeTime. Hiding the HUD locks time
 * changes and showing it unlocks them.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TimeHud : BaseComponent, IUiActivable
{
	[SerializeField]
	private CanvasGroup group;

	[SerializeField]
	private int[] speeds;

	[SerializeField]
	private Toggle[] toggleButtons;

	[SerializeField]
	private Animator animator;

	[SerializeField]
	private TextMeshProUGUI clock;

	[SerializeField]
	private Timer clockUpdateTimer;

	/// <summary>
	/// Starts at -1 so the first running LateUpdate sees a new second and writes the clock.
	/// </summary>
	private int previousSeconds = -1;

	private TimeManager timeManager;

	public static Action<float> OnUserChangeTime;

	public bool IsActive { get; private set; }

	protected override void OnCreate()
	{
		timeManager = ComponentSingleton<TimeManager>.Instance;
		IsActive = true;
		GameManager.OnChangePause += OnPause;
		TimeManager.OnTimescaleChanged += OnTimeChange;
		clock.text = Timer.FormatTime(0f);
	}

	private void OnPause(bool paused)
	{
		if (paused)
		{
			ComponentSingleton<CameraManager>.Instance.VhsEffect.enabled = false;
		}
		else
		{
			clock.text = GameManager.Instance.LevelTimer.ToString();
		}
	}

	private void OnTimeChange(float previousTime, float newTime)
	{
		if (!GameConf.Paused)
		{
			UpdateEffects(previousTime, newTime);
		}
		else
		{
			ComponentSingleton<CameraManager>.Instance.VhsEffect.enabled = false;
			// While paused the effect stays off and only the SFX pitch follows the new scale.
			SoundManager.SetSfxPitch(newTime);
		}
		if (GameManager.Instance.GameEnding)
		{
			OnPause(true);
		}
		// The cast truncates: 0.5 turns on the first toggle, 2.7 the third, and 3 or more turns
		// all three off.
		UpdateUi((int)newTime);
	}

	public void LateUpdate()
	{
		Timer levelTimer = GameManager.Instance.LevelTimer;
		if (!levelTimer.Started || GameManager.Instance.Paused)
		{
			return;
		}
		// Seconds is the 0-59 component, so the text is rewritten once per whole-second change.
		TimeSpan timeSpan = TimeSpan.FromSeconds((int)MathHelper.RoundTo(levelTimer.Timespan, 1f));
		if (timeSpan.Seconds != previousSeconds)
		{
			clock.text = levelTimer.ToString();
		}
		previousSeconds = timeSpan.Seconds;
	}

	public void Show()
	{
		group.alpha = 1f;
		if (!IsActive)
		{
			animator.Play("Show");
			IsActive = true;
			timeManager.LockTimeChange(false);
		}
	}

	public void Hide()
	{
		if (IsActive)
		{
			animator.Play("Hide");
			IsActive = false;
			timeManager.LockTimeChange(true);
		}
	}

	private void SendTimeChange(float timeScale)
	{
		if (OnUserChangeTime != null)
		{
			OnUserChangeTime(timeScale);
		}
	}

	public void UpdateUi(int timeScale)
	{
		toggleButtons[0].isOn = timeScale == 0;
		toggleButtons[1].isOn = timeScale == 1;
		toggleButtons[2].isOn = timeScale == 2;
	}

	public void SetTimeScale(float newTime)
	{
		if (!GameConf.Paused && IsActive)
		{
			timeManager.TimeScale = newTime;
			SendTimeChange(timeManager.TimeScale);
		}
	}

	public void IncreaseTimeScale(float value)
	{
		if (!GameConf.Paused && IsActive)
		{
			timeManager.IncreaseTimescale(value);
			SendTimeChange(timeManager.TimeScale);
		}
	}

	public void ToggleStopTime()
	{
		if (!GameConf.Paused && IsActive)
		{
			timeManager.ToggleStopTime();
			SendTimeChange(timeManager.TimeScale);
		}
	}

	private void UpdateEffects(float prevTime, float newTime, bool playSounds = true)
	{
		// Example: scale 2 enables the effect with pauseModifier 0, scale 0 enables it with 1, and
		// scale 1 or 0.5 disables it.
		ComponentSingleton<CameraManager>.Instance.VhsEffect.enabled = (newTime > 1f || newTime == 0f);
		ComponentSingleton<CameraManager>.Instance.VhsEffect.pauseModifier = ((newTime == 0f) ? 1f : 0f);
		if (playSounds)
		{
			ComponentSingleton<GameSoundManager>.Instance.PlayTimeChangedSound(prevTime, newTime);
		}
	}

	public void OnDestroy()
	{
		if (!BaseComponent.ApplicationClosing)
		{
			TimeManager.OnTimescaleChanged -= OnTimeChange;
			GameManager.OnChangePause -= OnPause;
		}
	}
}
