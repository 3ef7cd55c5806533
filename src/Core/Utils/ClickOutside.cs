/*
 * Fires a UnityEvent on the frame one of the listed mouse buttons is pressed while the pointer
 * lies outside a set of RectTransforms. The test runs in screen space with the assigned camera or,
 * if none is set, the UI camera.
 */
using UnityEngine;
using UnityEngine.Events;

public class ClickOutside : BaseComponent
{
    [SerializeField]
    private Camera camera = null;

    [SerializeField]
    private RectTransform[] rects = null;

    [SerializeField]
    private bool outsideAllRects = true;

    [SerializeField]
    [Min(0)]
    private int[] mouseButtons = null;

    [SerializeField]
    private UnityEvent onClickOutside = null;

    protected override void OnCreate()
    {
        if (camera == null)
        {
            camera = CameraManager.Instance.UiCamera;
        }
    }

    public void Update()
    {
        // The rect test runs only on frames that have a matching click.
        if (AnyMouseButtonClick() && IsOutsideRects())
        {
            onClickOutside.Invoke();
        }
    }

    private bool IsOutsideRects()
    {
        // In this mode a click counts only if the pointer is inside none of the rects. An empty
        // array counts as outside.
        if (outsideAllRects)
        {
            foreach (var rectTransform in rects)
            {
                if (RectTransformUtility.RectangleContainsScreenPoint(rectTransform, Input.mousePosition, camera))
                {
                    return false;
                }
            }
            return true;
        }

        // Otherwise, being outside any single rect is enough, and an empty array never counts.
        // Example: with the pointer inside rect A but not B, this returns true, while the
        // all-rects mode returns false.
        foreach (var rectTransform in rects)
        {
            if (!RectTransformUtility.RectangleContainsScreenPoint(rectTransform, Input.mousePosition, camera))
            {
                return true;
            }
        }
        return false;
    }

    private bool AnyMouseButtonClick()
    {
        foreach (var mouseButton in mouseButtons)
        {
            if (Input.GetMouseButtonDown(mouseButton))
            {
                return true;
            }
        }
        return false;
    }
}
