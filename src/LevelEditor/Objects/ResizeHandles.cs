/*
 * Keeps a world-space Bounds box for a level-editor object, draws it with IMGUI handles while the
 * editor panel is open, and lets the user drag edges, corners or the centre to resize or move it.
 * Each drag snaps the mouse to the RoundToNearest grid and rewrites the affected edges. It then
 * clamps by one of three rules: extents between min and max sizes (Relative), containment between
 * minBounds and maxBounds (Absolute), or non-negative extents only (None). Changes go out through
 * the onResize signal and the OnResize UnityEvent. OnEditorOpen, OnEditorUpdate and OnEditorClose
 * bracket the GUI and block object selection while the mouse is over a handle.
 */
using System.Collections.Generic;
using SOLVAZO.LevelEditor;
using Framework.Events;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;

[SerializeInEditor]
public class ResizeHandles : BaseComponent, IEditorUpdate, IDeserializable {
    [System.Flags]
    public enum HandleType {
        ResizeHorizontal = 1 << 0,
        ResizeVertical = 1 << 1,
        Move = 1 << 2
    }
    public enum ClampType {
        None,
        Relative,
        Absolute
    }
    public enum Control {
        None,
        Resizing
    }

    [SerializeField]
    private Events events;

    public bool EnableGui;
    [HideInInspector] public Color Color = Color.white;
    [HideInInspector] public Color MinBoundsColor = Color.green;
    [HideInInspector] public Color MaxBoundsColor = Color.red;

    [HideInInspector]
    [SerializeField][JsonProperty][SerializeInEditor]
    private Bounds bounds;
    [BitMask(typeof(HandleType))]
    public HandleType Mode;

    [HideInInspector] public ClampType ClampMethod;
    [HideInInspector] public bool ClampToMinSize;
    [SerializeField][HideInInspector][Min(0)]
    private Vector2 minSize;
    /// <summary>
    /// Extent limits for Relative clamping, rebuilt from minSize and maxSize on each OnGUI pass.
    /// </summary>
    private Vector3 minS;
    [HideInInspector] public bool ClampToMaxSize;
    [SerializeField][HideInInspector][Min(0)]
    private Vector2 maxSize;
    private Vector3 maxS;

    /// <summary>
    /// Snap step for dragged points; box centres and extents are rounded to half of it, so sizes,
    /// twice the extents, land on whole multiples of it.
    /// </summary>
    [Min(0)]
    public float RoundToNearest;
    
    [HideInInspector][SerializeField]
    private Bounds minBounds;
    [HideInInspector][SerializeField]
    private Bounds maxBounds;

    /// <summary>
    /// When set, OnDeserialized turns on minimum clamping only, built from the stored minSize.
    /// </summary>
    [SerializeField]
    private bool setMinBoundsOnDeserialize;

    [SerializeField]
    private SignalSender onResize;
    
    /// <summary>
    /// While true the box centre simply follows the object; OnDeserialized clears it, after which
    /// moves apply an offset instead.
    /// </summary>
    private bool centerBounds = true;

    /// <summary>
    /// One press latch per HandlePosition value, indexed by the enum's int, so its length must
    /// match the nine positions.
    /// </summary>
    private readonly bool[] buttonPressed = new bool[9];

    /// <summary>
    /// Object depth captured in OnGUI and written back during drags so the box and object stay in
    /// one plane.
    /// </summary>
    private float z;
    private readonly Vector2 edgeHandleSize = new Vector2(10f, 10f);
    private readonly Vector2 centerHandleSize = new Vector2(15f, 15f);

    /// <summary>
    /// Setting rounds the box to the grid and moves the object onto its centre.
    /// </summary>
    public Bounds Bounds {
        get { return bounds; }
        set {
            bounds = value;
            RoundBounds(ref bounds);
            transform.position = bounds.center;
        }
    }
    /// <summary>
    /// The properties are Vector3 but the fields are Vector2, so z is dropped on set and reads as
    /// zero on get; negative components become 0.
    /// </summary>
    public Vector3 MinSize {
        get { return minSize; }
        set { minSize = Vector3.Max(value, Vector3.zero); }
    }
    public Vector3 MaxSize {
        get { return maxSize; }
        set { maxSize = Vector3.Max(value, Vector3.zero); }
    }
    public Bounds MinBounds {
        get { return minBounds; }
        set {
            minBounds = value;
            RoundBounds(ref minBounds);
        }
    }
    public Bounds MaxBounds {
        get { return maxBounds; }
        set {
            maxBounds = value;
            RoundBounds(ref maxBounds);
        }
    }

    private Control control;
    private readonly Parameters sendParams = new Parameters();
    private bool defaultSelection;
    /// <summary>
    /// Handles under the mouse in the latest GUI pass; OnEditorUpdate blocks selection while it is
    /// non-empty.
    /// </summary>
    private HashSet<HandlePosition> mouseOnHandle = new HashSet<HandlePosition>();

    /// <summary>
    /// centerBounds is still true here, so the box is centred on the object and an initial resize
    /// event goes out.
    /// </summary>
    private void Start() {
        UpdateBounds(false, Vector3.zero);
        if (Execution.SceneMode != Execution.Mode.Edition) enabled = false;
    }

    protected override void OnCreate()
    {
        base.OnCreate();
        // The Absolute minimum box keeps its size but is re-centred on the newly created object.
        if (ClampMethod == ClampType.Absolute) {
            MinBounds = new Bounds(gameObject.transform.position, MinBounds.size);
        }
    }

    private void SendResizeEvent() {
        // The signal is only sent when it has receivers; the UnityEvent is always invoked.
        if (onResize.Count > 0) {
            onResize.Send(sendParams.Update("bounds", bounds));
        }
        events.OnResize.Invoke(bounds);
    }

    /// <summary>
    /// Three cases: follow the object while centerBounds is set, apply moveOffset when move is
    /// true, otherwise keep the centre. The event fires in every case.
    /// </summary>
    private void UpdateBounds(bool move, Vector3 moveOffset) {
        if (centerBounds) {
            bounds.center = transform.position;
        }
        else if (move) {
            bounds.center = transform.position + moveOffset;
        }
        SendResizeEvent();
    }

    /// <summary>
    /// Centres the box on the object once more, then switches to offset-based moves as
    /// deserialisation does.
    /// </summary>
    private void OnPaint() {
        UpdateBounds(false, Vector2.zero);
        OnDeserialized();
    }

    public void OnDeserialized() {
        centerBounds = false;
        if (setMinBoundsOnDeserialize) {
            // In Relative mode, MinSize is reassigned to itself to push negative components up to
            // zero. In Absolute mode, minBounds becomes a box of minSize centred on the object,
            // with zero depth.
            if (ClampMethod == ClampType.Relative) {
                ClampToMinSize = true;
                ClampToMaxSize = false;
                MinSize = minSize;
            }
            else if (ClampMethod == ClampType.Absolute) {
                ClampToMinSize = true;
                ClampToMaxSize = false;
                MinBounds = new Bounds(gameObject.transform.position, minSize);
            }
        }
    }

    public void OnGameObjectDeserialized() {
    }

    private void RoundBounds(ref Bounds bounds) {
        bounds.center = Vectors.RoundTo(bounds.center, RoundToNearest * .5f);
        bounds.extents = Vectors.RoundTo(bounds.extents, RoundToNearest * .5f);
    }

    public void ObjectMovedInEditor(Vector3 previousPosition) {
        // offset is where the object sat relative to minBounds' centre; all three boxes are
        // re-centred at the new position minus it. For example, old position (5,5), minBounds
        // centre (4,5) and new position (8,5) give centres (7,5). The main box only moves this way
        // once centerBounds is false.
        Vector3 offset = previousPosition - minBounds.center;
        UpdateBounds(true, -offset);
        minBounds.center = transform.position - offset;
        maxBounds.center = transform.position - offset;
    }

    private void OnGUI() {
        if (GameConf.GuiEnabled && EnableGui) {
            z = transform.position.z;
            // Relative limits are compared with extents, which are half the box size, and z is
            // given the full float range so the size fields never limit depth. Switching off a
            // limit in Relative mode widens it to zero or Vectors.Vector3Max.
            minS = new Vector3(minSize.x, minSize.y, float.MinValue);
            maxS = new Vector3(maxSize.x, maxSize.y, float.MaxValue);
            if (ClampMethod == ClampType.Relative) {
                if (!ClampToMinSize) minS = Vector3.zero;
                if (!ClampToMaxSize) maxS = Vectors.Vector3Max;
            }
            //Draw bounds
            bounds.center = transform.position;
            
            // The box has just been re-centred on the object, so every GUI pass discards any
            // offset set by UpdateBounds.
            Vector2 tl, tr, bl, br, bm, tm, lm, rm, c;
            // Absolute limit boxes are outlined in their own colours and re-snapped to the grid
            // each pass.
            if (ClampMethod == ClampType.Absolute) {
                if (ClampToMinSize) {
                    GetBoundsHandles(minBounds, out tl, out tr, out bl, out br, out bm, out tm, out lm, out rm, out c);
                    DrawLines(tl, tr, bl, br, MinBoundsColor);
                    RoundBounds(ref minBounds);
                }
                if (ClampToMaxSize) {
                    GetBoundsHandles(maxBounds, out tl, out tr, out bl, out br, out bm, out tm, out lm, out rm, out c);
                    DrawLines(tl, tr, bl, br, MaxBoundsColor);
                    RoundBounds(ref maxBounds);
                }
            }

            GetBoundsHandles(bounds, out tl, out tr, out bl, out br, out bm, out tm, out lm, out rm, out c);
            DrawLines(tl, tr, bl, br, Color);

            // Horizontal resize shows the side handles and vertical resize the top and bottom
            // ones; both together add the corners, and Move adds the centre.
            if (BitMask.HasAny((int)Mode, (int)HandleType.ResizeHorizontal)) {
                DrawHandle(HandlePosition.LeftMiddle, lm, edgeHandleSize);
                DrawHandle(HandlePosition.RightMiddle, rm, edgeHandleSize);
            }
            if (BitMask.HasAny((int)Mode, (int)HandleType.ResizeVertical)) {
                DrawHandle(HandlePosition.TopMiddle, tm, edgeHandleSize);
                DrawHandle(HandlePosition.BottomMiddle, bm, edgeHandleSize);
            }
            if (BitMask.HasAll((int)Mode, (int)(HandleType.ResizeHorizontal | HandleType.ResizeVertical))) {
                DrawHandle(HandlePosition.TopLeft, tl, edgeHandleSize);
                DrawHandle(HandlePosition.TopRight, tr, edgeHandleSize);
                DrawHandle(HandlePosition.BottomLeft, bl, edgeHandleSize);
                DrawHandle(HandlePosition.BottomRight, br, edgeHandleSize);
            }
            if (BitMask.HasAny((int)Mode, (int)HandleType.Move)) {
                DrawHandle(HandlePosition.Center, c, centerHandleSize);
            }
        }
    }

    private void DrawLines(Vector2 tl, Vector2 tr, Vector2 bl, Vector2 br, Color color) {
        Drawing.DrawLine(tl, tr, color);
        Drawing.DrawLine(tr, br, color);
        Drawing.DrawLine(br, bl, color);
        Drawing.DrawLine(bl, tl, color);
    }

    private void GetBoundsHandles(Bounds b, out Vector2 tl, out Vector2 tr, out Vector2 bl, out Vector2 br, out Vector2 bm, out Vector2 tm,
            out Vector2 lm, out Vector2 rm, out Vector2 c) {
        // Screen points are taken at the box centre's depth, except tr and bl, which use b.max and
        // b.min whole.
        Vector3 topLeft = new Vector3(b.min.x, b.max.y, b.center.z);
        Vector3 topMiddle = new Vector3(b.center.x, b.max.y, b.center.z);
        Vector3 topRight = b.max;
        Vector3 leftMiddle = new Vector3(b.min.x, b.center.y, b.center.z);
        Vector3 bottomLeft = b.min;
        Vector3 rightMiddle = new Vector3(b.max.x, b.center.y, b.center.z);
        Vector3 bottomRight = new Vector3(b.max.x, b.min.y, b.center.z);
        Vector3 bottomMiddle = new Vector3(b.center.x, b.min.y, b.center.z);

        tl = Vectors.ToScreenSpace(topLeft);
        tm = Vectors.ToScreenSpace(topMiddle);
        tr = Vectors.ToScreenSpace(topRight);
        lm = Vectors.ToScreenSpace(leftMiddle);
        bl = Vectors.ToScreenSpace(bottomLeft);
        rm = Vectors.ToScreenSpace(rightMiddle);
        br = Vectors.ToScreenSpace(bottomRight);
        bm = Vectors.ToScreenSpace(bottomMiddle);
        c = Vectors.ToScreenSpace(b.center);
    }

    private enum HandlePosition {
        TopLeft,
        TopMiddle,
        TopRight,
        LeftMiddle,
        BottomLeft,
        RightMiddle,
        BottomRight,
        BottomMiddle,
        Center
    }

    private void DrawHandle(HandlePosition handlePosition, Vector2 position, Vector2 handleSize) {
        int handlePositionIndex = (int)handlePosition;
        bool resized = false;
        bool clampNegatively = false;
        bool invertXClamp = false;
        bool invertYClamp = false;

        // Handle square in GUI coordinates, centred on the handle's screen point.
        Rect rect = new Rect(position.x - handleSize.x / 2f, position.y - handleSize.y / 2f, handleSize.x, handleSize.y);

        bool mouseOnRect = rect.Contains(Event.current.mousePosition);
        //track if clicked
        if (mouseOnRect) {
            mouseOnHandle.Add(handlePosition);
        }
        else {
            mouseOnHandle.Remove(handlePosition);
        }

        // A press latches only over this handle, but any MouseUp releases it, so a drag that
        // leaves the square keeps resizing.
        if (mouseOnRect && Event.current.type == EventType.MouseDown) {
            buttonPressed[handlePositionIndex] = true;
        }
        if (Event.current.type == EventType.MouseUp) {
            buttonPressed[handlePositionIndex] = false;
        }
        //resize if clicked and mouse being dragged
        if (buttonPressed[handlePositionIndex]) {
            // Each case snaps the mouse's world point to the grid, rewrites only the edges that
            // handle owns, and moves the object onto the new centre.
            if (Event.current.type == EventType.MouseDrag) {
                rect.x += Event.current.delta.x;
                rect.y += Event.current.delta.y;
                switch ((HandlePosition) handlePositionIndex) {
                    case HandlePosition.Center: {
                        Vector3 p = Vectors.RoundTo(Camera.main.ScreenToWorldPoint(Input.mousePosition), RoundToNearest);
                        transform.position = p;
                        transform.SetZ(z);

                        // Shifts by half a step on any axis whose extent is not a whole step, so
                        // edges still land on the grid. For example, step 1 and extent 1.5 put the
                        // centre at 3.5 with edges at 2 and 5.
                        float nearestDivisor = RoundToNearest * .5f;
                        transform.position -= new Vector3(bounds.extents.x % RoundToNearest == 0 ? 0 : nearestDivisor, bounds.extents.y % RoundToNearest == 0  ? 0 : nearestDivisor, 0);
                        bounds.center = transform.position;
                        position = Vectors.ToScreenSpace(bounds.center);
                        break;
                    }
                    case HandlePosition.TopMiddle: {
                        Vector3 p = Vectors.RoundTo(Camera.main.ScreenToWorldPoint(Input.mousePosition), RoundToNearest);
                        p.z = z;
                        Vector3 max = p;
                        max.x = bounds.max.x;
                        bounds.max = max;
                        transform.position = max - bounds.extents;
                        position = Vectors.ToScreenSpace(p);
                        break;
                    }
                    // Example: a box from (0,0) dragged to p (6,4) gets max (6,4) and extents
                    // (3,2), and the object moves to p minus extents, (3,2).
                    case HandlePosition.TopRight: {
                        Vector3 p = Vectors.RoundTo(Camera.main.ScreenToWorldPoint(Input.mousePosition), RoundToNearest);
                        p.z = z;
                        bounds.max = p;
                        transform.position = p - bounds.extents;
                        position = Vectors.ToScreenSpace(p);
                        break;
                    }
                    case HandlePosition.RightMiddle: {
                        Vector3 p = Vectors.RoundTo(Camera.main.ScreenToWorldPoint(Input.mousePosition), RoundToNearest);
                        p.z = z;
                        Vector3 max = p;
                        max.y = bounds.max.y;
                        bounds.max = max;
                        transform.position = max - bounds.extents;
                        position = Vectors.ToScreenSpace(p);
                        break;
                    }
                    // Moves max.x and min.y, so the clamp offset runs negatively with x inverted;
                    // TopLeft mirrors this with y inverted.
                    case HandlePosition.BottomRight: {
                        Vector3 p = Vectors.RoundTo(Camera.main.ScreenToWorldPoint(Input.mousePosition), RoundToNearest);
                        p.z = z;
                        Vector3 max = p;
                        max.y = bounds.max.y;
                        Vector3 min = p;
                        min.x = bounds.min.x;
                        bounds.max = max;
                        bounds.min = min;
                        transform.position = p - Vectors.InvertY(bounds.extents);
                        position = Vectors.ToScreenSpace(p);
                        clampNegatively = true;
                        invertXClamp = true;
                        break;
                    }
                    case HandlePosition.TopLeft: {
                        Vector3 p = Vectors.RoundTo(Camera.main.ScreenToWorldPoint(Input.mousePosition), RoundToNearest);
                        p.z = z;
                        Vector3 max = p;
                        max.x = bounds.max.x;
                        Vector3 min = p;
                        min.y = bounds.min.y;
                        bounds.max = max;
                        bounds.min = min;
                        transform.position = p + Vectors.InvertY(bounds.extents);
                        position = Vectors.ToScreenSpace(p);
                        clampNegatively = true;
                        invertYClamp = true;
                        break;
                    }
                    case HandlePosition.BottomLeft: {
                        Vector3 p = Vectors.RoundTo(Camera.main.ScreenToWorldPoint(Input.mousePosition), RoundToNearest);
                        p.z = z;
                        bounds.min = p;
                        transform.position = p + bounds.extents;
                        position = Vectors.ToScreenSpace(p);
                        clampNegatively = true;
                        break;
                    }
                    case HandlePosition.BottomMiddle: {
                        Vector3 p = Vectors.RoundTo(Camera.main.ScreenToWorldPoint(Input.mousePosition), RoundToNearest);
                        p.z = z;
                        Vector3 min = p;
                        min.x = bounds.min.x;
                        bounds.min = min;
                        transform.position = min + bounds.extents;
                        position = Vectors.ToScreenSpace(p);
                        clampNegatively = true;
                        break;
                    }
                    case HandlePosition.LeftMiddle: {
                        Vector3 p = Vectors.RoundTo(Camera.main.ScreenToWorldPoint(Input.mousePosition), RoundToNearest);
                        p.z = z;
                        Vector3 min = p;
                        min.y = bounds.min.y;
                        bounds.min = min;
                        transform.position = min + bounds.extents;
                        position = Vectors.ToScreenSpace(p);
                        clampNegatively = true;
                        break;
                    }
                }
                resized = true;
            }

            // Clamping runs on every event while the latch is held, not only on drags.
            switch (ClampMethod) {
                case ClampType.Relative:
                    RelativeClamp(minS, maxS, clampNegatively, invertXClamp, invertYClamp);
                    break;
                case ClampType.Absolute:
                    AbsoluteClamp(clampNegatively, invertXClamp, invertYClamp);
                    break;
                default:
                    DefaultClamp(clampNegatively, invertXClamp, invertYClamp);
                    break;
            }

            transform.position = bounds.center;
        }

        // Rebuilt from the possibly updated position so the button is drawn where the handle now
        // is.
        rect = new Rect(position.x - handleSize.x / 2f, position.y - handleSize.y / 2f, handleSize.x, handleSize.y);
        GUI.Button(rect, "");
        // Only an actual drag sends a resize event.
        if (resized) {
            SendResizeEvent();
        }
    }


    /// <summary>
    /// Relative mode uses minS and maxS as last computed by OnGUI, which are zero before the first
    /// GUI pass.
    /// </summary>
    public void ForceClampToBounds() {
        switch (ClampMethod) {
            case ClampType.Relative:
                RelativeClamp(minS, maxS);
                break;
            case ClampType.Absolute:
                AbsoluteClamp();
                break;
            default:
                DefaultClamp();
                break;
        }
        transform.position = bounds.center;
        SendResizeEvent();
    }

    /// <summary>
    /// Only keeps extents non-negative; z is floored at zero too.
    /// </summary>
    private void DefaultClamp(bool negClamp = false, bool invertXClamp = false, bool invertYClamp = false) {
        RelativeClamp(new  Vector3(0,0), Vectors.Vector3Max, negClamp, invertXClamp, invertYClamp);
    }

    /// <summary>
    /// With both limits, each corner of the box is held between the matching corners of maxBounds
    /// and minBounds. With the minimum only, the box grows to take in minBounds; with the maximum
    /// only, it is cut down to fit inside maxBounds.
    /// </summary>
    private void AbsoluteClamp(bool negClamp = false, bool invertXClamp = false, bool invertYClamp = false) {
        if (ClampToMinSize && ClampToMaxSize) {
            bounds.min = Vectors.Clamp(bounds.min, maxBounds.min, minBounds.min);
            bounds.max = Vectors.Clamp(bounds.max, minBounds.max, maxBounds.max);
        }
        else if (ClampToMinSize) {
            bounds.min = Vector3.Min(minBounds.min, bounds.min);
            bounds.max = Vector3.Max(minBounds.max, bounds.max);
        }
        else if (ClampToMaxSize) {
            bounds.min = Vector3.Max(maxBounds.min, bounds.min);
            bounds.max = Vector3.Min(maxBounds.max, bounds.max);
        }
        DefaultClamp(negClamp, invertXClamp, invertYClamp);
    }

    /// <summary>
    /// The change in x and y extents is fed back into the centre so the edge opposite the dragged
    /// one stays put. It is added for handles on max edges and subtracted for min edges, with a
    /// per-axis sign flip for the mixed corners. For example, dragging BottomLeft until extent.x is
    /// 0.2 with a 0.5 minimum raises it by 0.3 and moves the centre 0.3 left, keeping max.x fixed.
    /// </summary>
    private void RelativeClamp(Vector3 min, Vector3 max, bool negClamp = false, bool invertXClamp = false, bool invertYClamp = false) {
        Vector2 extentsBeforeClamp = bounds.extents;
        Vector2 extentsOffset = (Vector2)(bounds.extents = Vectors.Clamp(bounds.extents, min, max)) - extentsBeforeClamp;
        if (extentsOffset != Vector2.zero) {
            if (negClamp) {
                if (invertXClamp) {
                    extentsOffset = Vectors.InvertX(extentsOffset);
                }
                if (invertYClamp) {
                    extentsOffset = Vectors.InvertY(extentsOffset);
                }
                bounds.center -= new Vector3(extentsOffset.x, extentsOffset.y, 0);
            }
            else {
                bounds.center += new Vector3(extentsOffset.x, extentsOffset.y, 0);
            }
        }
    }

    /// <summary>
    /// Inspector-wired callbacks for showing and hiding handles and for each new box.
    /// </summary>
    [System.Serializable]
    private class Events {
        public UnityEvent OnShowHandles;
        public UnityEvent OnHideHandles;
        public BoundsEvent OnResize;
    }

    /// <summary>
    /// Remembers the selection-block state so OnEditorClose can restore it; hover state is cleared
    /// so a stale entry cannot keep blocking selection.
    /// </summary>
    public void OnEditorOpen() {
        defaultSelection = ObjectSelectionManager.PreventSelection;
        mouseOnHandle.Clear();
        EnableGui = true;
        events.OnShowHandles.Invoke();
    }

    public void OnEditorUpdate() {
        ObjectSelectionManager.PreventSelection = mouseOnHandle.Count > 0 || defaultSelection;
    }

    public void OnEditorClose() {
        mouseOnHandle.Clear();
        EnableGui = false;
        events.OnHideHandles.Invoke();
        ObjectSelectionManager.PreventSelection = defaultSelection;
    }
}
