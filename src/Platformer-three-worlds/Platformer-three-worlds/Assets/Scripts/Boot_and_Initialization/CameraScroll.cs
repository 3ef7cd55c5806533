/*
 * Moves the camera rig by keyboard offsets, mouse drag and tweened look-at moves, then keeps it
 * inside the bounds chosen by BoundsType. Each Update runs the drag logic and raises OnCameraMoved
 * if anything moved. It then applies the offset stored by MoveCameraHorizontal/Vertical, zeroes it
 * and clamps the position. Clamping reads bounds, margins and the screen rectangle from
 * CameraManager and waits for it to be Initialized unless forced.
 */
using System;
using DG.Tweening;
using Framework.Inputs;
using UnityEngine;

public class CameraScroll : ComponentSingleton<CameraScroll>
{
    public static Action OnCameraMoved;

    public bool AllowScrolling = true;

    [SerializeField] private float keyboardVelocity = 0.5f;
    [SerializeField] private float dragVelocity = 2f;
    [SerializeField] private float minDragDistance = 0.2f;

    [SerializeField]
    private Texture2D dragCursor;
    private UserAction dragAction;

    /// <summary>
    /// Offset for one frame only: Update adds it once and resets it.
    /// </summary>
    private Vector3 move = Vector3.zero;
    private bool isPressed;
    private bool cameraMoved;
    public CameraManager.BoundsType BoundsType;

    public static bool IsDragging { get; private set; }

    public Vector3 Position { get { return transform.position; } set { transform.position = value; } }
    public bool IsBounded { get; private set; }
    
    private Vector3 startDragPosition;
    private Vector3 lastMousePosition;

    private CameraManager cameraManager;
    private Texture2D previousCursor;

    protected override void OnCreate()
    {
        GameManager.OnChangePause += OnPause;
        
        dragAction = InputManager.Instance.CurrentContext.GetAction("Drag Camera");
        dragAction.IgnoreUpModifier = true;

        cameraManager = ComponentSingleton<CameraManager>.Instance;
    }

    /// <summary>
    /// Static, so all instances share one look-at tween, and each new call kills the running one.
    /// </summary>
    private static Tweener lookAtTween;

    /// <summary>
    /// A duration of 0 or less moves instantly and runs the callbacks in start, update, complete
    /// order. speedBased makes DOTween read duration as a speed; realtime ignores time scale.
    /// Without onUpdate, each step re-clamps the camera.
    /// </summary>
    public void LooAt(Transform target, float duration, bool realtime, bool speedBased,
        Ease ease = Ease.OutQuad, TweenCallback onStart = null, TweenCallback onUpdate = null,
        TweenCallback onComplete = null)
    {
        lookAtTween?.Kill();
        
        if (onUpdate == null) onUpdate = EnforceCameraBounds;
        
        if (duration <= 0)
        {
            onStart?.Invoke();
            transform.position = target.position;
            onUpdate();
            onComplete?.Invoke();
            return;
        }

        lookAtTween = transform.DOMove(target.position, duration)
            .SetEase(ease)
            .SetUpdate(realtime)
            .SetSpeedBased(speedBased)
            .OnStart(onStart)
            .OnUpdate(onUpdate)
            .OnComplete(onComplete);
    }

    public void OnPause(bool paused)
    {
        if (paused) lookAtTween.Pause();
        else lookAtTween.Play();
    }
    
    public void MoveCameraHorizontal(float value)
    {
        if(!AllowScrolling || !CanMove) return;
        
        // Example: value 1, velocity 0.5 and a 0.016 s frame give 0.8 world units.
        float deltaMovement = value * keyboardVelocity * RealTime.DeltaTime * 100;
        
        move.x = deltaMovement;
        if (Math.Abs(deltaMovement) > 0.0001f) cameraMoved = true;
    }

    public void MoveCameraVertical(float value)
    {
        if(!AllowScrolling || !CanMove) return;

        float deltaMovement = value * keyboardVelocity * RealTime.DeltaTime * 100;
        
        move.y = deltaMovement;
        if (Math.Abs(deltaMovement) > 0.0001f) cameraMoved = true;
    }

    private bool CanMove
    {
        get
        {
            return Execution.SceneMode == Execution.Mode.Edition
                || (GameManager.Instance != null && !GameManager.Instance.Paused && !GameManager.InCutscene());
        }
    }

    /// <summary>
    /// lastMousePosition is refreshed at the end of every call, so each drag step uses the mouse
    /// movement since the previous frame.
    /// </summary>
    public void DragCamera()
    {
        if(!AllowScrolling || !CanMove)
        {
            IsDragging = false;
            isPressed = false;
            return;
        }
        
        // Control the camera's drag state.
        if (MouseHelper.IsMouseUseable() && dragAction.IsDown())
        {
            isPressed = true;
            lastMousePosition = startDragPosition = Input.mousePosition;
        }
        else if ((!dragAction.IsHold() && isPressed) || dragAction.IsUp())
        {
            IsDragging = false;
            isPressed = false;
            if (CursorManager.GetCursor() == dragCursor)
            {
                CursorManager.SetCursor(previousCursor);
            }
        }

        if (isPressed)
        {
            if (!IsDragging)
            {
                // Dragging begins only after the mouse moves minDragDistance screen pixels from
                // the press point; that frame moves nothing.
                if ((Input.mousePosition - startDragPosition).magnitude >= minDragDistance)
                {
                    IsDragging = true;
                    Texture2D cursor = CursorManager.GetCursor();
                    // Keeps the cursor to restore on release, unless it is already the drag
                    // cursor.
                    if (cursor != dragCursor) 
                        previousCursor = cursor;
                    CursorManager.SetCursor(dragCursor);
                    cameraMoved = true;
                }
            }
            else
            {
                // The pixel offset becomes a viewport fraction scaled by orthographic size and
                // dragVelocity, and the camera moves the opposite way. Example: 0.1 of the width,
                // size 5, velocity 2 shifts the camera 1 unit left for a rightward drag.
                Vector3 mouseDiffPosition = Input.mousePosition - lastMousePosition;
                Vector3 diffPositionViewport = Camera.main.ScreenToViewportPoint(mouseDiffPosition);
                Vector3 cameraMovement = Position - new Vector3(
                    diffPositionViewport.x * Camera.main.orthographicSize * dragVelocity,
                    diffPositionViewport.y * Camera.main.orthographicSize * dragVelocity
                    , 0);
                Position = cameraMovement;
            }
        }
        
        lastMousePosition = Input.mousePosition;
    }

    private void Update()
    {
        DragCamera();

        if (cameraMoved)
        {
            OnCameraMoved?.Invoke();
            cameraMoved = false;
        }

        if (move != Vector3.zero) Position += move;
        
        move = Vector3.zero;
        
        EnforceCameraBounds();
    }

    public void EnforceCameraBounds()
    {
        EnforceCameraBounds(false);
    }

    /// <summary>
    /// Clamps the camera centre so the view plus margin cells stays inside the bounds; force skips
    /// the Initialized check.
    /// </summary>
    public void EnforceCameraBounds(bool force)
    {
        if (!force && !cameraManager.Initialized) return;
        
        if (BoundsType != CameraManager.BoundsType.None)
        {

            cameraManager.CalculateScreenWorldCoords();
            Bounds bounds = cameraManager.GetBounds(BoundsType);
            Vector3 cellSize = TilesDetection.GameplayTileSystem.CellSize;
            Rect screenSize = cameraManager.ScreenSize;
        
            // Example: bounds x from 0 to 10, screen width 16, no margins give leftBound 8 and
            // rightBound 2, which cross, so both become 5.
            float leftBound = bounds.min.x + screenSize.width * 0.5f + cameraManager.LeftMargin * cellSize.x;
            float rightBound = bounds.max.x - screenSize.width * 0.5f - cameraManager.RightMargin * cellSize.x;
            float botBound = bounds.min.y + screenSize.height * 0.5f + cameraManager.BottomMargin * cellSize.y;
            float topBound = bounds.max.y - screenSize.height * 0.5f - cameraManager.TopMargin * cellSize.y;
        
            // Center the camera if the bounds overlaps.
            if (leftBound > rightBound) leftBound = rightBound = (rightBound + leftBound) * 0.5f;
            if (botBound > topBound) botBound = topBound = (topBound + botBound) * 0.5f;

            Vector3 pos = Position;
            pos.x = Mathf.Clamp(Position.x, leftBound, rightBound);
            pos.y = Mathf.Clamp(Position.y, botBound, topBound);

            Position = pos;
        }
    }

    private void OnDestroy()
    {
        // Nothing is unhooked while the application is closing.
        if (ApplicationClosing) return;
        lookAtTween?.Kill();
        GameManager.OnChangePause -= OnPause;
    }
}
