/*
 * Tracks elapsed time against a duration on scaled or unscaled Unity time and subtracts the time
 * spent paused. IsComplete both tests the timer and advances it: it restarts a looping timer and
 * stops a one-shot one. Timer is a struct, so these changes persist only when called on the stored
 * field, not on a copy. Static helpers format seconds as text and schedule DOTween callbacks.
 */
using DG.Tweening;
using Newtonsoft.Json;
using System;
using UnityEngine;

[Serializable]
public struct Timer
{
	public float Duration;
	public bool Loop;
	public bool Unscaled;
	[SerializeField]
	float startTime;
	[SerializeField]
	float currentTime;
	[SerializeField]
	float currentDuration;

	enum State
	{
		Stopped,
		Started,
		Paused
	}

	State currentState;
	float lastPauseTime;
	/// <summary>
	/// Total paused time since the last start, added when Pause(false) resumes; startTime plus this
	/// value is the effective start.
	/// </summary>
	float pauseDuration;

	static TimeSpan timeFormater;

	[JsonIgnore]
	public bool Started { get { return currentState == State.Started; } }
	[JsonIgnore]
	public float CurrentDuration { get { return currentDuration; } }

	public void Start()
	{
		Start(Duration);
	}

	public void Start(float duration)
	{
		currentDuration = duration;
		startTime = Time;
		pauseDuration = 0;
		currentState = State.Started;
	}

	public void Stop()
	{
		currentState = State.Stopped;
	}

	public void Pause(bool state)
	{
		if (state && currentState == State.Started)
		{
			lastPauseTime = Time;
			currentState = State.Paused;
		}
		else if (!state && currentState == State.Paused)
		{
			pauseDuration += Time - lastPauseTime;
			currentState = State.Started;
		}
	}

	[JsonIgnore]
	public float Timespan { get { return Time - (startTime + pauseDuration); } }

	[JsonIgnore]
	float Time
	{
		get
		{
			return Unscaled ? UnityEngine.Time.unscaledTime : UnityEngine.Time.time;
		}
	}

	public bool IsComplete()
	{
		if (!Started) return false;

		currentTime = Time;
		// True once active time reaches currentDuration. For example, a timer started at 10 with
		// duration 1 and 0.5 s of pause completes at 11.5.
		if (currentTime - currentDuration >= startTime + pauseDuration)
		{
			if (!Loop)
			{
				Stop();
			}
			else
			{
				// A looping timer restarts from the current time, so any overshoot past the
				// duration is dropped.
				startTime = currentTime;
				pauseDuration = 0;
			}
			return true;
		}
		return false;
	}

	public bool IsCompleteOrStopped()
	{
		// A paused timer also counts as stopped here.
		if (!Started)
			return true;
		return IsComplete();
	}

	public void Update()
	{
		IsComplete();
	}

	public override string ToString()
	{
		return FormatTime(Timespan);
	}

	public static Tween DelayedCall(float delay, TweenCallback onComplete, bool realtime = false)
	{
		// The tween runs from 0 to 1 over delay with an empty update callback only to time
		// onComplete. Passing realtime true makes it ignore Time.timeScale.
		return DOVirtual.Float(0, 1, delay, OnUpdateDelayedCall).OnComplete(onComplete).SetUpdate(realtime);
	}

	public static Tweener DelayedCall(float delay, float duration, TweenCallback onStart, TweenCallback onComplete, bool realtime = false)
	{
		return DOVirtual.Float(0, 1, duration, OnUpdateDelayedCall).SetDelay(delay).OnStart(onStart).OnComplete(onComplete).SetUpdate(realtime);
	}

	static void OnUpdateDelayedCall(float value)
	{
	}

	public static string FormatTime(float seconds)
	{
		// For example, 3725 seconds gives Hours 1, so the result is "1:02:05", while 65 seconds
		// gives "1:05".
		timeFormater = TimeSpan.FromSeconds((int)MathHelper.RoundTo(seconds, 1)); // Float to Int conversion truncates.
		if (timeFormater.Days > 0)
		{
			return string.Format("{0:D1}:{1:D2}:{2:D2}:{3:D2}", timeFormater.Days, timeFormater.Hours, timeFormater.Minutes, timeFormater.Seconds);
		}
		else if (timeFormater.Hours > 0)
		{
			return string.Format("{0:D1}:{1:D2}:{2:D2}", timeFormater.Hours, timeFormater.Minutes, timeFormater.Seconds);
		}
		return string.Format("{0:D1}:{1:D2}", timeFormater.Minutes, timeFormater.Seconds);
	}

	public static string FormatTimeLetters(float seconds)
	{
		timeFormater = TimeSpan.FromSeconds((int)MathHelper.RoundTo(seconds, 1)); // Float to Int conversion truncates.
		if (timeFormater.Days > 0)
		{
			return string.Format("{0:D1}d {1:D2}h {2:D2}m {3:D2}s", timeFormater.Days, timeFormater.Hours, timeFormater.Minutes, timeFormater.Seconds);
		}
		else if (timeFormater.Hours > 0)
		{
			return string.Format("{0:D1}h {1:D2}m {2:D2}s", timeFormater.Hours, timeFormater.Minutes, timeFormater.Seconds);
		}
		return string.Format("{0:D1}m {1:D2}s", timeFormater.Minutes, timeFormater.Seconds);
	}

	public static string FormatSeconds(float seconds)
	{
		timeFormater = TimeSpan.FromSeconds(seconds);
		if (timeFormater.Minutes > 0)
		{
			// Only the Minutes component is shown, so hours and days are dropped; 65.5 seconds
			// gives "1m05,500s".
			return string.Format("{0:D1}m{1:D2},{2:D3}s", timeFormater.Minutes, timeFormater.Seconds, timeFormater.Milliseconds);
		}
		return string.Format("{0:D1},{1:D3}s", timeFormater.Seconds, timeFormater.Milliseconds);
	}
}
