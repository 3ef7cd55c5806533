/*
 * Uses DOTween to move the time manager's forced time scale toward a target value and hold it
 * there. In the In mode the scale then stays slowed. In the InOut mode it is tweened back to 1.
 * The tween, the delayed call and the time manager are static, so all instances share one running
 * effect, and starting a new one kills a tween that is still playing. Time changes are locked when
 * the effect starts and unlocked at its end only if resetTimeAfter is set. Both the tween and the
 * delayed call pause and resume with the game pause event.
 */
using DG.Tweening;
using UnityEngine;

// ReSharper disable once CheckNamespace
[SerializeInEditor(
    null,
    true, true, false)]
public class SlowMotion : BaseComponent
{
    private enum Type
    {
        In,
        InOut
    }

    [SerializeField]
    [SerializeInEditor]
    private Type type;

    [SerializeField]
    [SerializeInEditor]
    private float value;

    [SerializeField]
    [SerializeInEditor]
    private float inDuration;

    [SerializeField]
    [SerializeInEditor]
    private float slowmoDuration;

    [SerializeField]
    [SerializeInEditor]
    private float outDuration;

    [SerializeField]
    [SerializeInEditor]
    private bool resetTimeAfter = true;

    [SerializeField]
    [SerializeInEditor]
    private Ease inEase = Ease.InOutQuad;

    [SerializeField]
    [SerializeInEditor]
    private Ease outEase = Ease.InOutQuad;

    /// <summary>
    /// Static fields are shared by every SlowMotion instance, so a StartSlowMotion call on any
    /// instance replaces the previous effect's tween.
    /// </summary>
    private static TimeManager time;
    private static Tween tween;
    private static Tween delayedCall;


    protected override void OnAwake()
    {
        if (time == null)
        {
            time = TimeManager.Instance;
        }

        GameManager.OnChangePause += OnPause;
    }

    /// <summary>
    /// Pauses or resumes the shared tween and the delayed call together, following the GameManager
    /// pause event subscribed in OnAwake.
    /// </summary>
    public void OnPause(bool paused)
    {
        if (paused)
        {
            tween.Pause();
            delayedCall.Pause();
        }
        else
        {
            tween.Play();
            delayedCall.Play();
        }
    }

    [SignalReceiver]
    public void StartSlowMotion()
    {
        // Only a tween that is still playing is killed here. A delayedCall pending from an earlier
        // run is left to fire.
        if (tween != null && tween.IsPlaying())
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("CameraMover::MoveCameraHere - Another camera move has been launched, stop current.");
            }

            tween.Kill();
        }

        // The lock is released in EndSlowMotion only when resetTimeAfter is set. Otherwise it
        // stays in place after the effect.
        time.LockTimeChange(true);

        GameSoundManager.Instance.EnableTimeChangedSound(false);

        switch (type)
        {
            case Type.In:
                PlayInStart();
                break;
            case Type.InOut:
                PlayInOutStart();
                break;
        }
    }

    private void PlayInStart()
    {
        // SetUpdate(true) makes the tween run independently of the time scale, so it keeps
        // progressing while it slows the time scale toward value.
        tween = DOTween.To(()=> time.ForcedTimeScale, x=> time.ForcedTimeScale = x, value , inDuration)
           .SetEase(inEase)
           .OnUpdate(UpdateSound)
           .OnComplete(PlayInEnd)
           .SetUpdate(true);
    }

	void UpdateSound()
	{
		// The pitch follows the time scale on every update, so a scale of 0.5 gives a pitch of
		// 0.5. Only the In path does this.
		SoundManager.SetSfxPitch(time.ForcedTimeScale);
	}

    private void PlayInEnd()
    {
        // Holds the slowed scale for slowmoDuration and then ends without tweening back, so the
        // scale stays at value.
        delayedCall = Timer.DelayedCall(slowmoDuration, EndSlowMotion, false);
    }

    private void PlayInOutStart()
    {
        tween = DOTween.To(() => time.ForcedTimeScale, x => time.ForcedTimeScale = x, value, inDuration)
            .SetEase(inEase)
            .OnComplete(PlayInOutMiddle)
            .SetUpdate(true);
    }

    private void PlayInOutMiddle()
    {
        // Assigns the exact target after the eased tween, so the hold starts from value.
        time.ForcedTimeScale = value;
        delayedCall = Timer.DelayedCall(slowmoDuration, PlayInOutEnd, true);
    }

    private void PlayInOutEnd()
    {
        // Brings the scale back to normal speed (1) over outDuration before ending.
        tween = DOTween.To(() => time.ForcedTimeScale, x => time.ForcedTimeScale = x, 1f, outDuration)
            .SetEase(outEase)
            .OnComplete(EndSlowMotion)
            .SetUpdate(true);
    }

    private void EndSlowMotion()
    {
        if (resetTimeAfter)
        {
            time.LockTimeChange(false);

            GameSoundManager.Instance.EnableTimeChangedSound(true);
        }
    }

    private void OnDestroy()
    {
        // When the application is closing, all of the cleanup, including the pause unsubscription,
        // is skipped.
        if (ApplicationClosing)
        {
            return;
        }

        tween.Kill();
        delayedCall.Kill();

        GameManager.OnChangePause -= OnPause;
    }
}
