// ReSharper disable once CheckNamespace

using UnityEngine;

[SerializeInEditor(
    "On Update Camera",
    true, false, false)]
public class PlayerCameraControl : BaseComponent
{
    [SerializeInEditor]
    private Control allowScrolling;

    [SerializeInEditor]
    private Control allowZooming;

    [SignalReceiver]
    public void UpdateCameraControl()
    {
        // Each setting writes the same value to both the camera scroller and the level settings,
        // keeping them in step. On and Off force the value, and Toggle inverts it.
        switch (allowScrolling)
        {
            case Control.On:
                CameraScroll.Instance.AllowScrolling =
                    LevelSettings.Instance.AllowScrolling = true;
                break;
            case Control.Off:
                CameraScroll.Instance.AllowScrolling =
                    LevelSettings.Instance.AllowScrolling = false;
                break;
            case Control.Toggle:
                // Toggle inverts the level settings flag, not the camera's, so the settings value
                // decides if the two differ. For example, settings true sets both to false.
                var scrolling = !LevelSettings.Instance.AllowScrolling;
                CameraScroll.Instance.AllowScrolling =
                    LevelSettings.Instance.AllowScrolling = scrolling;
                break;
        }

        switch (allowZooming)
        {
            case Control.On:
                CameraZoom.Instance.AllowZooming = LevelSettings.Instance.AllowZooming = true;
                break;
            case Control.Off:
                CameraZoom.Instance.AllowZooming = LevelSettings.Instance.AllowZooming = false;
                break;
            case Control.Toggle:
                // Same rule as for scrolling: the inverted level settings flag is written to both
                // the camera zoom and the level settings.
                var zooming = !LevelSettings.Instance.AllowZooming;
                CameraZoom.Instance.AllowZooming = LevelSettings.Instance.AllowZooming = zooming;
                break;
        }
    }
}
