/*
 * Tweens the camera zoom to ZoomTo when signaled, with the configured ease, duration, time mode
 * and speed-based flag. The start callback turns off user zooming and sends OnZoomStart. Each
 * update keeps the camera inside its scroll bounds. Completion sets zooming back to the level's
 * AllowScrolling value and sends OnZoomComplete. With HideCursor set, the cursor is hidden during
 * the tween and shown again half a second after it ends.
 */
using UnityEngine;
using DG.Tweening;
using Framework.Events;

[SerializeInEditor("Camera Zoom", true, true)]
public class CameraZoomer : BaseComponent
{
    [HideInInspector]
    [SerializeInEditor]
    public SignalSender OnZoomStart;
    [HideInInspector]
    [SerializeInEditor]
    public SignalSender OnZoomComplete;

    [SerializeInEditor]
    public Ease Ease = Ease.InOutQuad;
    [SerializeInEditor]
    public float Duration = 1;

    [SerializeInEditor]
    public bool SpeedBased;
    [SerializeInEditor]
    public bool Realtime;

    [SerializeInEditor]
    public bool HideCursor;

    /// <summary>
    /// Stays 1 until the editor sets it through ZoomTo.
    /// </summary>
    private float zoomTo = 1;

    [SerializeInEditor]
    public float ZoomTo
    {
        get { return zoomTo; }
        set { zoomTo = value; }
    }

    [SignalReceiver]
    public void ZoomCamera()
    {
        ComponentSingleton<CameraZoom>.Instance.SetZoom
            (
                zoomTo,
                Duration,
                Realtime,
                SpeedBased,
                Ease,
                ZoomerStart,
                ZoomerUpdate,
                ZoomerComplete
            );
    }

    void EnableUserControl(bool state, bool start)
    {
		ComponentSingleton<CameraZoom>.Instance.AllowZooming = state;

        if (start)
            OnZoomStart.Send();
        else
            OnZoomComplete.Send();
    }

    void ZoomerStart()
    {
        EnableUserControl(false, true);
        ShowCursor(false);
    }

    void ZoomerUpdate()
    {
		ComponentSingleton<CameraScroll>.Instance.EnforceCameraBounds();
        ShowCursor(false);
    }

    void ZoomerComplete()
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
    /// On teardown outside application shutdown, makes sure a cursor hidden by this component is
    /// shown again.
    /// </summary>
    void OnDestroy()
    {
        if (ApplicationClosing)
            return;

        ShowCursor(true);
    }
}
