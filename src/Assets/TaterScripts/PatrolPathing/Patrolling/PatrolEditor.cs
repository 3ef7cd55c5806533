/*
 * Shows an in-scene editor for one Patroller's waypoints and keeps a list of WaypointEditor
 * widgets in the same order as the patroller's waypoints. Open makes sure at least one waypoint
 * exists and creates one widget per waypoint. Widget actions such as move, delete and insert come
 * back here, go to the Patroller first, and then mirror the result in the widget list. EditPatrol
 * locks or unlocks the shared canvas group and raises OnPatrolChanged, to which every widget is
 * subscribed. Each LateUpdate keeps one line per adjacent pair of widgets and redraws them. Close
 * destroys all widgets and lines.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vectrosity;

public class PatrolEditor : BaseComponent
{
    /// <summary>
    /// Index i and i + 1 in this list are joined by lines[i], so it must stay in the patroller's
    /// waypoint order.
    /// </summary>
    private readonly List<WaypointEditor> waypointEditors = new List<WaypointEditor>();
    private readonly List<VectorLine> lines = new List<VectorLine>();
    private WaypointEditor waypointEditorPrefab;
    private Patroller patroller;
    private RectTransform canvasTransform;
    /// <summary>
    /// Every created widget subscribes its UpdateButtonsState here. Each widget unsubscribes in its
    /// own OnDestroy.
    /// </summary>
    public System.Action OnPatrolChanged;

    public Patroller Patroller => patroller;

    protected override void OnCreate()
    {
        canvasTransform = ComponentSingleton<PatrolEditorSettings>.Instance.Canvas.transform as RectTransform;
        waypointEditorPrefab = ComponentSingleton<PatrolEditorSettings>.Instance.WaypointEditorPrefab;
    }

    public void Open(Patroller patroller)
    {
        ComponentSingleton<PatrolEditorSettings>.Instance.Canvas.enabled = true;
        enabled = true;

        this.patroller = patroller;

        // With no waypoints, a first one is added at this component's position. Otherwise the
        // first waypoint is snapped to the mover's current position, so the path always starts
        // where the patroller stands.
        if (patroller.Waypoints.Count == 0)
        {
            patroller.AddWaypoint(transform.position);
        }
        else
        {
            patroller.Waypoints[0].Position = patroller.Mover.Position;
        }

        for (int i = 0; i < patroller.Waypoints.Count; i++)
        {
            var waypoint = patroller.Waypoints[i];
            // Index -1 appends, so the widgets are created in waypoint order.
            CreateWaypointEditor(waypoint, -1, WaypointEditMode.Default);
        }

        EditPatrol(false);
        // The Vectrosity lines use the settings camera and sorting layer, so they render with the
        // editor canvas.
        VectorLine.SetCamera3D(ComponentSingleton<PatrolEditorSettings>.Instance.Camera);
        VectorLine.canvas.sortingLayerName = ComponentSingleton<PatrolEditorSettings>.Instance.SortingLayer;
    }

    public void Close()
    {
        // While ApplicationClosing is set, nothing is torn down. This also covers the call made
        // from OnDestroy.
        if (ApplicationClosing)
        {
            return;
        }

        ComponentSingleton<PatrolEditorSettings>.Instance.Canvas.enabled = false;
        enabled = false;
        patroller = null;

        foreach (var editor in waypointEditors)
        {
            // Each widget destroys its own GameObject. The list is cleared only after the loop so
            // that it is not changed while being enumerated.
            editor.Close();
        }

        waypointEditors.Clear();
        VectorLine.Destroy(lines);
        lines.Clear();
    }

    public void EditWaypoint(PatrolWaypoint waypoint)
    {
        patroller.EditWaypoint(waypoint);
        // Passing true locks the shared canvas group while one waypoint follows the mouse. The
        // lock stays until that widget commits through MoveWaypoint or is removed through
        // DeleteWaypoint.
        EditPatrol(true);
    }

    private void EditPatrol(bool state)
    {
        // When state is true, an edit is in progress, so the group stops taking clicks and
        // raycasts. When it is false, both are restored.
        ComponentSingleton<PatrolEditorSettings>.Instance.CanvasGroup.interactable = !state;
        ComponentSingleton<PatrolEditorSettings>.Instance.CanvasGroup.blocksRaycasts = !state;

        if (OnPatrolChanged != null)
        {
            OnPatrolChanged();
        }
    }

    public void LateUpdate()
    {
        DrawLines();
    }

    private void DrawLines()
    {
        // The line count is adjusted first, so lines[i] exists for every i below Count - 1.
        CleanLines();

        for (int i = 0; i < waypointEditors.Count; i++)
        {
            var waypointEditor = waypointEditors[i];

            if (i < waypointEditors.Count - 1)
            {
                var line = lines[i];
                line.points3[0] = waypointEditor.RightAnchor.position;
                line.points3[1] = waypointEditors[i + 1].LeftAnchor.position;
                line.Draw3D();
            }
        }
    }

    private void CleanLines()
    {
        // This is the number of lines still needed, clamped so that at most one surplus line is
        // destroyed per call. For example, 4 widgets and 1 line give 3 - 1 = 2, so two lines are
        // created. 2 widgets and 4 lines give -3, clamped to -1, so one line is removed this
        // frame. With 0 widgets, both clamp bounds are -1.
        var delta = Mathf.Clamp(waypointEditors.Count - 1 - lines.Count, -1, waypointEditors.Count - 1);

        if (delta > 0)
        {
            for (int i = 0; i < delta; i++)
            {
                // Each line holds two points, which DrawLines overwrites every frame. The line is
                // 2 wide and uses the settings line material and its texture.
                var line = new VectorLine("Line", new List<Vector3>(2), ComponentSingleton<PatrolEditorSettings>.Instance.LineMaterial.mainTexture, 2.0f)
                {
                    material = ComponentSingleton<PatrolEditorSettings>.Instance.LineMaterial
                };
                lines.Add(line);
            }
        }
        else if (delta < 0)
        {
            if (lines.Count >= 1)
            {
                for (int i = 0; i < System.Math.Abs(delta); i++)
                {
                    var line = lines[lines.Count - 1];
                    lines.Remove(line);
                    VectorLine.Destroy(ref line);
                }
            }
        }
    }

    public void MoveWaypoint(PatrolWaypoint waypoint, Vector3 position)
    {
        Patroller.MoveWaypoint(waypoint, position);
        EditPatrol(false);
    }

    public bool DeleteWaypoint(WaypointEditor waypointEditor)
    {
        // A widget is dropped from the list only if the Patroller accepts the deletion. On true,
        // the calling widget destroys its own GameObject.
        if (Patroller.DeleteWaypoint(waypointEditor.Waypoint))
        {
            waypointEditors.Remove(waypointEditor);
            EditPatrol(false);
            return true;
        }

        return false;
    }

    public void InsertWaypointAfter(PatrolWaypoint waypoint)
    {
        var newWaypoint = Patroller.InsertWaypointAfter(waypoint, waypoint.Position, out var index);
        // The new waypoint starts at the source waypoint's position. When it has no next waypoint,
        // it is the tail and goes into Placing mode, where a click chains another insert.
        // Otherwise it goes into Inserting mode.
        CreateWaypointEditor(newWaypoint, index, newWaypoint.NextWaypoint == null ? WaypointEditMode.Placing : WaypointEditMode.Inserting);
    }

    public void InsertWaypointBefore(PatrolWaypoint waypoint)
    {
        var newWaypoint = Patroller.InsertWaypointBefore(waypoint, waypoint.Position, out var index);
        CreateWaypointEditor(newWaypoint, index, WaypointEditMode.Inserting);
    }

    private void CreateWaypointEditor(PatrolWaypoint wp, int index, WaypointEditMode mode)
    {
        if (wp == null)
        {
            return;
        }

        var waypointEditor = Instantiate(waypointEditorPrefab, wp.Position, Quaternion.identity);
        waypointEditor.PatrolEditor = this;
        waypointEditor.Waypoint = wp;
        waypointEditor.RectTransform.SetParent(canvasTransform, true);
        waypointEditor.Mode = mode;

        // An index outside 0..Count, including -1, appends the widget.
        if (index < 0 || index > waypointEditors.Count)
        {
            waypointEditors.Add(waypointEditor);
        }
        else
        {
            waypointEditors.Insert(index, waypointEditor);
        }

        OnPatrolChanged += waypointEditor.UpdateButtonsState;
        // Any mode other than Default locks the canvas group. The OnPatrolChanged raised here
        // already includes the new widget's handler.
        EditPatrol(mode != WaypointEditMode.Default);
    }

    public void OnDestroy()
    {
        Close();
    }
}
