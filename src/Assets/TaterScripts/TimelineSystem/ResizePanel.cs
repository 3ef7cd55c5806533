/*
 * Implements a drag handle that resizes a target RectTransform. Pointer down records the starting
 * size and the pointer position in the panel's local space. Each drag recomputes the size as start
 * plus pointer offset, clamps it, writes the width into the LayoutElement, and raises OnResize
 * with how much the panel shrank. The image shows hoverColor while hovered or dragged. Every
 * handler does nothing while Resizable is false.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(RectTransform))]
public class ResizePanel : BaseComponent, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    [SerializeField]
    private ResizeType resizeType = ResizeType.Both;
    [SerializeField]
    private RectTransform panel;
    [SerializeField]
    private LayoutElement layout;
    [SerializeField]
    private Image image;

    [SerializeField]
    private bool enforceMinSize = true;
    [SerializeField]
    private Vector2 minSize = new Vector2(100,100);
    [SerializeField]
    private bool enforceMaxSize = true;
    [SerializeField]
    private Vector2 maxSize = new Vector2(400,400);
    [SerializeField]
    private Color hoverColor;

    public bool Resizable { get; set; }
    public Vector2Event OnResize;
    /// <summary>
    /// Replaced in OnAwake by the image's own colour, so that colour is what gets restored.
    /// </summary>
    Color defaultColor = Color.white;

    Vector2 originalLocalPointerPosition;
    Vector2 originalSizeDelta;

    bool resizing;

    protected override void OnAwake()
    {
        defaultColor = image.color;
    }

    public void OnPointerDown(PointerEventData data)
    {
        if (!Resizable)
            return;

        originalSizeDelta = panel.sizeDelta;
        // The pointer is converted into the panel's local space, so offsets are in the same units
        // as sizeDelta.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(panel, data.position, data.pressEventCamera, out originalLocalPointerPosition);
        layout.preferredWidth = panel.sizeDelta.x;
    }

    public void OnDrag(PointerEventData data)
    {
        if (!Resizable || panel == null)
            return;

        RectTransformUtility.ScreenPointToLocalPointInRectangle(panel, data.position, data.pressEventCamera, out var localPointerPosition);
        // The offset is measured from the press point, so each drag event recomputes the size from
        // the starting values rather than adding to the last result.
        Vector3 offsetToOriginal = localPointerPosition - originalLocalPointerPosition;

        Vector2 sizeDelta = Vector2.zero;
        switch (resizeType)
        {
            case ResizeType.Both:
                // Y is negated: moving the pointer down grows the height. For example, a start
                // size of (200,150) and an offset of (+30,-20) give (230,170).
                sizeDelta = originalSizeDelta + new Vector2(offsetToOriginal.x, -offsetToOriginal.y);
                break;
            case ResizeType.Horizontal:
                sizeDelta = originalSizeDelta + new Vector2(offsetToOriginal.x, 0);
                break;
            case ResizeType.Vertical:
                sizeDelta = originalSizeDelta + new Vector2(0, -offsetToOriginal.y);
                break;
        }

        // A disabled bound becomes 0 or float.MaxValue. For example, with min 100 and max 400, a
        // width of 450 becomes 400 and 80 becomes 100.
        sizeDelta = new Vector2(
            Mathf.Clamp(sizeDelta.x, enforceMinSize ? minSize.x : 0, enforceMaxSize ? maxSize.x : float.MaxValue),
            Mathf.Clamp(sizeDelta.y, enforceMinSize ? minSize.y : 0, enforceMaxSize ? maxSize.y : float.MaxValue));


        layout.preferredWidth = sizeDelta.x;
        // The delta is old size minus new size, so it is positive when the panel shrinks. For
        // example, a width going from 230 to 200 gives delta.x = 30.
        var delta = panel.sizeDelta - sizeDelta;
        panel.sizeDelta = sizeDelta;
        resizing = true;

        OnResize.Invoke(delta);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!Resizable)
            return;

        resizing = false;
        // resizing is cleared first so the exit handler restores the default colour on release.
        OnPointerExit(eventData);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!Resizable)
            return;

        image.color = hoverColor;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!Resizable)
            return;

        // During a drag, the hover colour is kept even if the pointer leaves the handle.
        if (!resizing)
            image.color = defaultColor;
    }

    enum ResizeType
    {
        Horizontal,
        Vertical,
        Both
    }
}
