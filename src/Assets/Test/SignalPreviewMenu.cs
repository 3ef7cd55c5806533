/*
 * A draggable label sits between one sender link and one receiver link, showing both titles and a
 * button that deletes the connection. Create places the label, defaulting to the midpoint. Show
 * builds two curved VectorLines and the anchor lists once, and UpdateLines bends one curve from
 * the sender to the nearest top anchor and another from the nearest bottom anchor to the receiver.
 * Dragging moves the label, stores its position on the receiver and redraws. Destroy frees the
 * lines and returns the object to the pool, so the next Show rebuilds them.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vectrosity;
using SOLVAZO.LevelEditor;

public class SignalPreviewMenu : UIBehaviour, IDragHandler
{
    [SerializeField]
    private TextMeshProUGUI senderText = default;

    [SerializeField]
    private TextMeshProUGUI receiverText = default;

    [SerializeField]
    private Button removeButton = default;

    [SerializeField]
    private Image topLeftAnchor = default;

    [SerializeField]
    private Image bottomLeftAnchor = default;

    [SerializeField]
    private Image topRightAnchor = default;

    [SerializeField]
    private Image bottomRightAnchor = default;

    [SerializeField]
    private Texture2D lineTexture = default;

    public SenderLink sender;
    public ReceiverLink receiver;
    private readonly List<Image> startAnchors = new List<Image>();
    private readonly List<Image> endAnchors = new List<Image>();
    private VectorLine lineStart;
    private VectorLine lineEnd;
    /// <summary>
    /// Starts true so the first Show builds the lines; Destroy sets it back to true.
    /// </summary>
    private bool destroyed = true;

    protected override void Awake()
    {
        removeButton.onClick.RemoveAllListeners();
        removeButton.onClick.AddListener(RemoveReceiver);
    }

    public void Create(SenderLink from, ReceiverLink to)
    {
        sender = from;
        receiver = to;

        // A zero position means the label has not been placed yet. Example: a sender at (0,0) and
        // a receiver at (4,2) give (2,1), which is then stored on the receiver.
        if (receiver.SignalReceiver.LabelPosition == Vector2.zero)
        {
            receiver.SignalReceiver.LabelPosition = (receiver.Position + sender.Position) * 0.5f;
        }

        transform.position = Vector3.one;
        transform.position = receiver.SignalReceiver.LabelPosition;

        senderText.text = sender.Title;
        receiverText.text = receiver.Title;
    }

    /// <summary>
    /// The curves are recomputed at once, but anchor visibility changes only after the end of the
    /// frame.
    /// </summary>
    private IEnumerator UpdateLines()
    {
        var startAnchor = GetClosestAnchor(startAnchors, sender);
        var endAnchor = GetClosestAnchor(endAnchors, receiver);

        Vector3 start = startAnchor.transform.position;
        Vector3 end = endAnchor.transform.position;
        // An anchor counts as left when its x equals the top-left anchor's x. The curve's control
        // point is pushed 0.5 units outward on that side so the line leaves the label sideways.
        bool startLeft = start.x == topLeftAnchor.transform.position.x;
        bool endLeft = end.x == topLeftAnchor.transform.position.x;

        // Each curve uses 50 segments, which matches the 51-point lists created in Show. The
        // sender and receiver ends use their own position as the control point.
        lineStart.MakeCurve(sender.Position, sender.Position, start, (startLeft) ? start + Vector3.left * 0.5f : start + Vector3.right * 0.5f, 50);
        lineEnd.MakeCurve(end, (endLeft) ? end + Vector3.left * 0.5f : end + Vector3.right * 0.5f, receiver.Position, receiver.Position, 50);

        yield return Wait.ForEndOfFrame;

        foreach (var anchor in startAnchors)
        {
            anchor.enabled = false;
        }

        foreach (var anchor in endAnchors)
        {
            anchor.enabled = false;
        }

        startAnchor.enabled = true;
        // Only the chosen anchors stay visible, mirrored on x with -1 so they face their curve.
        // Start anchors keep 1 on the left, while end anchors flip on the left.
        startAnchor.transform.localScale = new Vector3(startLeft ? 1 : -1, 1, 1);

        endAnchor.enabled = true;
        endAnchor.transform.localScale = new Vector3(endLeft ? -1 : 1, 1, 1);
    }

    protected override void OnRectTransformDimensionsChange()
    {
        StartCoroutine(UpdateLines());
    }

    /// <summary>
    /// A linear search on 2D distance: with &lt;=, a later anchor wins ties, and an empty list
    /// returns null.
    /// </summary>
    private Image GetClosestAnchor(List<Image> anchors, Link link)
    {
        float minDistance = float.MaxValue;
        Image closest = null;
        foreach (var anchor in anchors)
        {
            float dist = Vector2.Distance(anchor.transform.position, link.Position);
            if (dist <= minDistance)
            {
                minDistance = dist;
                closest = anchor;
            }
        }
        return closest;
    }

    /// <summary>
    /// The receiver is removed from LinkCanvas and from the sender before the label destroys
    /// itself.
    /// </summary>
    private void RemoveReceiver()
    {
        LinkCanvas.Instance.RemoveReceiver(receiver);
        sender.SignalSender.RemoveReceiver(receiver.SignalReceiver);
        Destroy();
    }

    /// <summary>
    /// The label follows the mouse, and its new position is saved on the receiver so a later Create
    /// places it there again.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        transform.position = UnityEngine.Camera.main.ScreenToWorldPoint(Input.mousePosition);
        receiver.SignalReceiver.LabelPosition = transform.position;
        StartCoroutine(UpdateLines());
        Draw();
    }

    /// <summary>
    /// The lines and anchor lists are built only while destroyed is true; any other call just
    /// switches the lines and the object on or off.
    /// </summary>
    public void Show(bool show)
    {
        if (show && destroyed)
        {
            lineStart = new VectorLine("lineStart", new List<Vector3>(51), 2.0F, LineType.Continuous, Joins.Weld);
            lineEnd = new VectorLine("lineEnd", new List<Vector3>(51), 2.0F, LineType.Continuous, Joins.Weld);

            lineStart.layer = gameObject.layer;
            lineStart.texture = lineTexture;
            lineStart.color = Color.white;
            lineStart.lineWidth = 2.0F;

            lineEnd.layer = gameObject.layer;
            lineEnd.texture = lineTexture;
            lineEnd.color = Color.white;
            lineEnd.lineWidth = 2.0F;

            startAnchors.Add(topLeftAnchor);
            startAnchors.Add(topRightAnchor);
            endAnchors.Add(bottomLeftAnchor);
            endAnchors.Add(bottomRightAnchor);

            destroyed = false;
            StartCoroutine(UpdateLines());
        }
        lineStart.active = show;
        lineEnd.active = show;
        gameObject.SetActive(show);
    }

    public void Draw()
    {
        lineStart.Draw3D();
        lineEnd.Draw3D();
    }

    public void Destroy()
    {
        destroyed = true;
        VectorLine.Destroy(ref lineStart);
        VectorLine.Destroy(ref lineEnd);
        EditorPoolManager.Instance.Despawn(transform);
    }
}
