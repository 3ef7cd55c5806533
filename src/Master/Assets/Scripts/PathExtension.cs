/*
 * Lets the user edit a list of Vector3 path points by dragging on-screen markers, and draws lines
 * between them. Open takes the caller's list and creates one PathWaypoint marker per point;
 * markers and list entries are matched by index. After every insert or removal, UpdateIndexes
 * renumbers the markers and copies their positions into the list. Markers report drags and
 * removals back through their Editor reference. Draw keeps one Vectrosity line per segment and
 * adds a closing segment from the last point to the first when ClosePath is set.
 */
using System.Collections.Generic; 
using UnityEngine; 
using UnityEngine.EventSystems; 
using System;

/// <summary> 
/// A visual editor for game paths 
/// </summary> 
public class PathEditor : BaseComponent
{
	[SerializeField]
	PathWaypoint waypointPrefab; 
	List<Vector3> waypoints; 
	readonly List<PathWaypoint> waypointEditors = new List<PathWaypoint>(); 
	readonly List<Vectrosity.VectorLine> lines = new List<Vectrosity.VectorLine>(); 
	public bool ClosePath; 

	/// <summary> 
	/// Opens a visual editor for the path 
	/// </summary> 
	public void Open(ref List<Vector3> wps, Transform path)
	{
		// The caller's list object is kept, so later inserts, removals and drags write into that
		// same list.
		waypoints = wps; 

		PatrolEditorSettings.Instance.Canvas.enabled = true; 
		transform.SetParent(PatrolEditorSettings.Instance.Canvas.transform); 
		transform.Follow(path); 
		int index = 0;

		foreach (var waypoint in waypoints) 
		{
			var editor = CreateWaypoint(waypoint, index); 
			this.waypointEditors.Add(editor); 
			index++; 
		}
		
		// An empty path gets one point at the origin, in both the markers and the list.
		if (index == 0)
		{
			var editor = CreateWaypoint(Vector3.zero, index); 
			this.waypointEditors.Add(editor); 
			waypoints.Add(Vector3.zero); 
		} 
	}

	public void Close()
	{
		PatrolEditorSettings.Instance.Canvas.enabled = false;
	}

	/// <summary> 
	/// Create a new waypoint 
	/// </summary> 
	private PathWaypoint CreateWaypoint(Vector3 position, int index)
	{
		var waypointEditor = Instantiate(waypointPrefab); 
		// Markers are parented to the editor, so LocalPosition is relative to it.
		waypointEditor.transform.SetParent(this.transform); 
		waypointEditor.Editor = this; 
		waypointEditor.Index = index; 
		waypointEditor.LocalPosition = position; 
		return waypointEditor; 
	}

	/// <summary> 
	/// Inserts a waypoint at a specified index. 
	/// Appends it if the index is outside of the current array bounds. 
	/// </summary> 
	public void InsertAfterWaypoint(int index)
	{ 
		var newWaypoint = CreateWaypoint(Vector3.zero, index); 

		// Inside the current range the point is inserted and placed halfway between its
		// neighbours; e.g. neighbours at (0,0) and (2,4) give (1,2).
		if(waypointEditors.IsIndexValid(index))
		{ 
			waypointEditors.Insert(index, newWaypoint); 
			// Zero is only a placeholder here; UpdateIndexes copies the marker's real position in
			// afterwards.
			waypoints.Insert(index, Vector3.zero); 

			if(index != waypointEditors.Count - 1)
			{
				var prevPos = waypointEditors[index-1].LocalPosition; 
				var nextPos = waypointEditors[index+1].LocalPosition; 
				newWaypoint.LocalPosition = prevPos + (nextPos - prevPos)*0.5f; 
			}
		} 
		else 
		{ 
			waypointEditors.Add(newWaypoint); 
			waypoints.Add(newWaypoint.LocalPosition); 
			
			// When appending, a closed path puts the point halfway between the last point and the
			// first; an open path puts it one unit to the right of the last point. Using Vector2
			// sets z to 0.
			Vector2 prevPos = waypointEditors[index-1].LocalPosition; 
			if (ClosePath)
			{
				Vector2 nextPos = waypointEditors[0].LocalPosition; 
				newWaypoint.LocalPosition = prevPos + (nextPos - prevPos)*0.5f; 
			}
			else { 
				newWaypoint.LocalPosition = prevPos + new Vector2(1, 0);
			}
		} 
		UpdateIndexes(); 
	}

	public void UpdateWaypointPosition(int index, Vector3 pos)
	{ 
		waypoints[index] = pos; 
	}

	public void RemoveWaypoint(PathWaypoint wpe)
	{ 
		// Removal uses the marker's stored Index, so indexes must be current; UpdateIndexes
		// renumbers what follows.
		waypointEditors.RemoveAt(wpe.Index); 
		waypoints.RemoveAt(wpe.Index); 
		UpdateIndexes(); 
	}

	private void UpdateIndexes() 
	{ 
		for(int i=0; i< waypointEditors.Count; i++)
		{ 
			var ed = waypointEditors[i]; 
			ed.Index = i; 
			waypoints[i] = ed.LocalPosition; 
		} 
	}

	/// <summary> 
	/// Updates the display every frame 
	/// </summary> 
	public void Draw()
	{
		CleanLines();
		
		for(int i=0; i<waypointEditors.Count; i++) 
		{ 
			var ed = waypointEditors[i]; 
			if (i < waypointEditors.Count - 1)
			{
				// Line i joins point i to point i + 1, using world positions.
				var v = lines[i];
				v.points3[0] = ed.Position;
				v.points3[1] = waypointEditors[i + 1].Position;
				v.Draw3D();
			}
		}
		if(ClosePath && waypointEditors.Count > 0) 
		{ 
			int index = waypointEditors.Count -1; 
			var v = lines[index];
			v.points3[0] = waypointEditors[index].Position;
			v.points3[1] = waypointEditors[0].Position;
			v.Draw3D();
		}
	}

	private void CleanLines()
	{
		// An open path needs Count - 1 lines and a closed one needs Count. The clamp lets one call
		// destroy at most one surplus line; e.g. 4 open points with 5 lines gives diff -2, clamped
		// to -1.
		int diff = (ClosePath && waypointEditors.Count > 0 ? waypointEditors.Count : waypointEditors.Count -1) - lines.Count;
		int val = Mathf.Clamp(diff, -1, int.MaxValue);
		if (val > 0) 
		{
			for(int i=0; i<val; i++)
			{ 
				var line = Vectrosity.VectorLine.SetLine(Color.white, new Vector3[2]);
				line.SetWidth(2); 
				lines.Add(line);
			}
		} 
		else if (val < 0 && lines.Count >= 1) 
		{
			for(int i=0; i<Math.Abs(val); ++i)
			{ 
				var v = lines[lines.Count-1]; 
				lines.Remove(v);
				Vectrosity.VectorLine.Destroy(ref v);
			}
		}
	}

	void OnDestroy() { 
		// Frees the Vectrosity lines together with the editor.
		Vectrosity.VectorLine.Destroy(lines); 
	}
}

/// <summary> 
/// Controls graphical representation of a waypoint 
/// in a visual path editor 
/// </summary> 
public class PathWaypoint : BaseComponent, IDragHandler
{
	[HideInInspector]
	public PathEditor Editor; 

	/// <summary> 
	/// Position in the array 
	/// </summary> 
	[HideInInspector]
	public int Index; 

	/// <summary>
	/// Grid step used to round dragged positions.
	/// </summary>
	public static float SnapDragToGrid = .1f; 

	/// <summary> 
	/// Visual editor's internal data model's value property 
	/// </summary> 
	public Vector3 LocalPosition 
	{ 
		set { 
			// Casting to Vector2 sets z to 0 on every write.
			transform.localPosition = (Vector2)value; 
		}
		get { 
			return transform.localPosition; 
		}
	} 

	public Vector3 Position { 
		set { 
			transform.position = (Vector2)value; 
		}
		get { 
			return transform.position; 
		}
	} 


	public void Remove()
	{
		// The first waypoint stays fixed: it can be neither removed nor dragged.
		if (Index > 0) { 
			Editor.RemoveWaypoint(this);
			Destroy(this.gameObject); 
		}
	}

	public void InsertAfter()
	{ 
		// Passes the next slot, so the new point follows this one.
		Editor.InsertAfterWaypoint(Index + 1); 
	} 

	public void OnDrag(PointerEventData eventData)
	{ 
		if (Index > 0) { 
			// The mouse's world position is rounded with RoundTo using SnapDragToGrid, and the
			// list is then updated at this marker's index.
			Position = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition).RoundTo(SnapDragToGrid); 
			Editor.UpdateWaypointPosition(Index, LocalPosition);
		}
	} 
}
