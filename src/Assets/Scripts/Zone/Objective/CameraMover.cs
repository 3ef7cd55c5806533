/*
 * Moves the camera to this object's transform when signaled, as a tween with the configured ease,
 * duration, time mode and speed-based flag. The start callback turns off user scrolling and sends
 * OnMoveStart. Each update keeps the camera within its bounds. Completion restores scrolling from
 * the level settings and sends OnMoveComplete. With HideCursor set, the cursor stays hidden during
 * the move and reappears half a second after it ends.
 */
using UnityEngine;
using DG.Tweening;
using Framework.Events;

[SerializeInEditor("Move Camera", true, true)]
public class CameraMover : BaseComponent
{
    [HideInInspector]
    [SerializeInEditor]
    public SignalSender OnMoveStart;
    [HideInInspector]
    [SerializeInEditor]
    public SignalSender OnMoveComplete;

    [SerializeInEditor]
    public Ease Ease = Ease.InOutQuad;
    [SerializeInEditor]
    public float Duration = 1;

    [SerializeInEditor]
    public bool AllowPlayerControlAfter = true;
    [SerializeInEditor]
    public bool SpeedBased;
    [SerializeInEditor]
    public bool Realtime;

    [SerializeInEditor]
    public bool HideCursor;

    protected override void OnAwake()
    {
        GameManager.OnChangePause += OnPause;
    }

    [SignalReceiver]
    public void MoveCameraHere()
    {
        ComponentSingleton<CameraScroll>.Instance.LooAt
            (
                transform,
                Duration,
                Realtime,
                SpeedBased,
                Ease,
                MoverStart,
                MoverUpdate,
                MoverComplete
            );
    }

    /// <summary>
    /// Any pause change, paused or not, shows the cursor again.
    /// </summary>
    public void OnPause(bool paused)
    {
        ShowCursor(true);
    }

    void EnableUserControl(bool state, bool start)
    {
		 ComponentSingleton<CameraScroll>.Instance.AllowScrolling = state;

        if (start)
            OnMoveStart.Send();
        else
            OnMoveComplete.Send();
    }

    void MoverStart()
    {
        EnableUserControl(false, true);
        ShowCursor(false);
    }

    void MoverUpdate()
    {
		ComponentSingleton<CameraScroll>.Instance.EnforceCameraBounds();
        ShowCursor(false);
    }

    void MoverComplete()
    {
        EnableUserControl(ComponentSingleton<LevelSettings>.Instance.AllowScrolling, false);

        Timer.DelayedCall(0.5f, () => ShowCursor(true));
    }

    void ShowCursor(bool show)
    {
        if (HideCursor)
            CursorManager.ShowCursor(show);
    }

    /// <summary>
    /// Skipped while the application closes. Otherwise it shows the cursor and drops the pause
    /// subscription made in OnAwake.
    /// </summary>
    void OnDestroy()
    {
        if (ApplicationClosing)
            return;

        ShowCursor(true);
        GameManager.OnChangePause -= OnPause;
    }
}
