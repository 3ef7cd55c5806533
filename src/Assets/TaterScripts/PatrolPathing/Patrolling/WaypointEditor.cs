/*
 * Provides the UI widget for one patrol waypoint. Its Mode decides its behaviour: in Default it is
 * a static panel. In any other mode, Update makes the widget and its waypoint follow the snapped
 * mouse position and re-validates on each move. A left click on a valid spot commits the position,
 * and a right click or Escape deletes the waypoint. Button visibility is refreshed by
 * UpdateButtonsState, which PatrolEditor triggers through OnPatrolChanged. Insert, move and delete
 * requests are forwarded to PatrolEditor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SOLVAZO.LevelEditor;
using static UnityEngine.UI.Dropdown;

public class WaypointEditor : BaseComponent
{
    public WaypointEditMode Mode;
    public PatrolEditor PatrolEditor;

    public RectTransform RectTransform;
    public Dropdown speedMenu;

    public Button PreviousButton;

    public Button NextButton;
    public Button MoveButton;
    public Button RemoveButton;
    public Image InvalidOverlay;
    public Transform LeftAnchor;
    public Transform RightAnchor;

    [SerializeField]
    private Toggle openToggle;
    [SerializeField]
    private CanvasGroup group;

    [System.NonSerialized]
    public PatrolWaypoint Waypoint;
    private Vector3 previousPlacingPosition;
    private bool isPositionValid;
    /// <summary>
    /// Sibling index saved when a move starts and restored when a click commits the position.
    /// </summary>
    private int currentIndex;

    private static List<OptionData> speedNames;

    protected override void OnAwake()
    {
        InvalidOverlay.enabled = false;
        // The widget starts collapsed.
        Open(false);
    }

    public void Start()
    {
        // The dropdown has two entries: 0 is Walk and 1 is Sprint. Crouch is also shown as 1, and
        // any other speed is shown as 0.
        switch (Waypoint.MoveSpeed)
        {
            case MoveSpeed.Walk:
            default:
                speedMenu.SelectItem(0);
                break;
            case MoveSpeed.Sprint:
            case MoveSpeed.Crouch:
                speedMenu.SelectItem(1);
                break;
        }

        openToggle.group = ComponentSingleton<PatrolEditorSettings>.Instance.ToggleGroup;
    }

    public void Update()
    {
        if (Mode == WaypointEditMode.Default)
        {
            return;
        }

        // FloorTo is applied with step (0.25, 1, 0) to the mouse's world point.
        Vector3 mousePoint = Camera.main.ScreenToWorldPoint(Input.mousePosition).FloorTo(new Vector3(0.25f, 1, 0));

        // Building a Vector2 drops z, and the waypoint and the widget move together.
        Waypoint.Position = transform.position = new Vector2(mousePoint.x, mousePoint.y);

        // Validation runs only when the snapped position changes. Between changes, isPositionValid
        // keeps the last result.
        if (Waypoint.Position != previousPlacingPosition)
        {
            isPositionValid = PatrolWaypointValidator.Validate(PatrolEditor.Patroller, Waypoint.PreviousWaypoint, Waypoint);
            InvalidOverlay.enabled = !isPositionValid;
        }

        // A click on an invalid spot does nothing, and the overlay stays on.
        if (isPositionValid && MouseHelper.GetMouseButtonDown(MouseButton.Left))
        {
            if (Mode == WaypointEditMode.Placing)
            {
                // In Placing mode the waypoint is committed and then another one is inserted after
                // it. That new waypoint is the tail and enters Placing mode too, so each click
                // extends the path until a right click or Escape deletes the trailing one.
                SetWaypointPosition(transform.position);
                InsertWaypointAfter();
            }
            else
            {
                SetWaypointPosition(transform.position);
            }

            RectTransform.SetSiblingIndex(currentIndex);
        }
        else if (MouseHelper.GetMouseButtonDown(MouseButton.Right, true) || Input.GetKeyUp(KeyCode.Escape))
        {
            DeleteWaypoint();
        }

        previousPlacingPosition = Waypoint.Position;
    }

    public void UpdateButtonsState()
    {
        switch (Mode)
        {
            case WaypointEditMode.Default:
                {
                    bool hasPrevious = Waypoint.PreviousWaypoint != null;
                    bool hasNext = Waypoint.NextWaypoint != null;
                    PreviousButton.gameObject.SetActive(hasPrevious);
                    // Remove is hidden only for a first waypoint that has a successor, so a lone
                    // waypoint can still be removed. Move works only when there is a previous
                    // waypoint, because Open pins the first waypoint to the mover.
                    RemoveButton.gameObject.SetActive(hasPrevious || !hasNext);
                    MoveButton.interactable = hasPrevious;
                    ObjectSelectionManager.PreventSelection = false;
                    break;
                }
            case WaypointEditMode.Placing:
            case WaypointEditMode.End:
            case WaypointEditMode.Inserting:
                {
                    // Editing modes hide the panel and block object selection. Only the Default
                    // branch lifts that block.
                    openToggle.gameObject.SetActive(false);
                    MoveButton.gameObject.SetActive(true);
                    group.interactable = false;
                    group.alpha = 0;
                    ObjectSelectionManager.PreventSelection = true;
                    break;
                }
        }
    }

    public void Open(bool open)
    {
        if (open)
        {
            openToggle.gameObject.SetActive(false);
            MoveButton.gameObject.SetActive(true);
            group.interactable = true;
            group.alpha = 1;
        }
        else
        {
            openToggle.gameObject.SetActive(true);
            MoveButton.gameObject.SetActive(false);
            group.interactable = false;
            group.alpha = 0;
        }
    }

    public void OpenActionsEditor()
    {
        ComponentSingleton<TimelineManager>.Instance.OpenTimeline(Waypoint);

        // A speed at or below Undefined is replaced with the patroller's own speed.
        if (Waypoint.MoveSpeed <= MoveSpeed.Undefined)
        {
            Waypoint.MoveSpeed = PatrolEditor.Patroller.MoveSpeed;
        }
    }

    public void SetMoveSpeed(int index)
    {
        switch (index)
        {
            case 0:
            // Any index other than 1 maps to Walk.
            default:
                Waypoint.MoveSpeed = MoveSpeed.Walk;
                break;
            case 1:
                Waypoint.MoveSpeed = MoveSpeed.Sprint;
                break;
        }
    }

    public void InsertWaypointBefore()
    {
        PatrolEditor.InsertWaypointBefore(Waypoint);
        Open(false);
    }

    public void InsertWaypointAfter()
    {
        PatrolEditor.InsertWaypointAfter(Waypoint);
        Open(false);
    }

    public void MoveWaypoint()
    {
        // The current sibling index is stored before being changed, so Update can put it back on
        // commit.
        currentIndex = RectTransform.GetSiblingIndex();
        Mode = WaypointEditMode.Moving;
        RectTransform.SetSiblingIndex(RectTransform.childCount);
        // This locks the shared canvas group until the waypoint is committed or deleted.
        PatrolEditor.EditWaypoint(Waypoint);
    }

    private void SetWaypointPosition(Vector3 position)
    {
        InvalidOverlay.enabled = false;
        Mode = WaypointEditMode.Default;
        PatrolEditor.MoveWaypoint(Waypoint, position);
    }

    public void DeleteWaypoint()
    {
        Mode = WaypointEditMode.Default;

        // The GameObject is destroyed only if the deletion was accepted. Otherwise the widget
        // stays, back in Default mode.
        if (PatrolEditor.DeleteWaypoint(this))
        {
            Destroy(gameObject);
        }
    }

    public void Close()
    {
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        // Unsubscribing stops OnPatrolChanged from calling into a destroyed widget.
        PatrolEditor.OnPatrolChanged -= UpdateButtonsState;
    }
}
