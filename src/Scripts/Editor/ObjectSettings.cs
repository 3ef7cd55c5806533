/*
 * Lets a placed level element, either a tile painted by a brush or a free decor object, be moved,
 * copied, deleted or reordered with the mouse in the editor, and restores its components' saved
 * member values. On awake it snapshots members of its BaseComponents and disables itself. One of
 * the two Initialize overloads sets the element kind, its owning system and a shared preview
 * sprite. Activate(true) then enables Update, which each frame follows the mouse to a tile index
 * or snapped point, moves the preview, and on left-button release copies or moves according to the
 * chosen Control.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Rotorz.Tile;
using UnityEngine;


[SerializeInEditor(null, Recurcive = true)]
[DisallowMultipleComponent]
[IgnoreReset]
public class ObjectSettings : BaseComponent
{
	#region Internal Classes

	public enum Control
	{
		None,
		Copy,
		Move
	}

	public enum ElementType
	{
		None,
		Brush,
		Decor
	}

	/// <summary>
	/// Holds one component's members as read at construction; Reset writes each one back by name,
	/// using the read flags plus SetProperty.
	/// </summary>
	private class BaseComponentReset
	{
		public BaseComponent Component { get; private set; }

		private readonly Dictionary<string, object> fields = new Dictionary<string, object>();

		public BaseComponentReset(BaseComponent component)
		{
			Component = component;

			foreach(var fieldInfo in GetMemberInfos(Component.GetType()))
			{
				AddField(fieldInfo.Name, fieldInfo.GetMemberValue(component));
			}
		}

		private void AddField(string fieldInfo, object value)
		{
			// Null names are skipped, and a repeated name overwrites the earlier value, so the
			// last member with that name wins.
			if(fieldInfo == null)
			{
				return;
			}

			fields[fieldInfo] = value;
		}

		public void Reset()
		{
			foreach(var keyValuePair in fields)
			{
				Component.SetMember(keyValuePair.Key, keyValuePair.Value, ResetMemberFlags | BindingFlags.SetProperty);
			}
		}
	}

	#endregion

	#region Private Static Fields

	private const BindingFlags ResetMemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy | BindingFlags.GetField | BindingFlags.GetProperty;

	/// <summary>
	/// Shared by every instance and keyed by concrete type, so reflection runs once per type.
	/// </summary>
	private static readonly Dictionary<Type, HashSet<MemberInfo>> cachedInfo = new Dictionary<Type, HashSet<MemberInfo>>();

	#endregion

	#region Public Fields

	[JsonIgnore]
	public Action<GameObject, bool> OnMove;

	[JsonIgnore]
	public Action<GameObject, bool> OnCopy;

	#endregion

	#region Private Fields

	private readonly List<BaseComponentReset> components = new List<BaseComponentReset>();

	private LevelElement element;

	private LevelLoaderManager levelManager;

	private TileSystem tileSystem;
	private TileIndex tileIndex;

	private tk2dBaseSprite previewSprite;

	private Control control;
	/// <summary>
	/// Set on press and cleared on release, so a release counts only after a press seen while this
	/// component was enabled.
	/// </summary>
	private bool mouseDown;
	private Vector3 newPosition;
	private Vector3 previewOffset = Vector3.zero;
	/// <summary>
	/// Only refreshed for brush elements; decor moves and copies ignore it.
	/// </summary>
	private TileIndex newIndex;

	[SerializeField]
	[HideInInspector]
	private string decorGuid;

	#endregion

	#region Unity Methods

	[JsonIgnore]
	public bool Recurcive = true;

	/// <summary>
	/// Components marked IgnoreReset are left out, which excludes this class itself; with
	/// Recurcive, children's components are captured too. Values are taken now, so ResetComponents
	/// restores the awake-time state.
	/// </summary>
	protected override void OnAwake()
	{
		var compList = Recurcive ? GetComponentsInChildren<BaseComponent>() : GetComponents<BaseComponent>();

		foreach(var component in compList)
		{
			if(!component.HasAttribute<IgnoreResetAttribute>())
			{
				components.Add(new BaseComponentReset(component));
			}
		}

		// Starts disabled so Update does no mouse tracking until Activate enables it.
		enabled = false;

		Sprite = GetComponentInChildren<tk2dBaseSprite>();
	}

	protected override bool OverrideExecutionMode(out Execution.Mode mode)
	{
		mode = Execution.Mode.Edition;
		EditorVisibility = Visibility.Visible;
		return true;
	}

	#endregion

	#region Public Properties

	[JsonIgnore]
	public tk2dBaseSprite Sprite { get; private set; }

	[JsonIgnore]
	public ElementType Type { get; private set; }

	[JsonIgnore]
	public DecorSystem DecorSystem { get; private set; }

	[JsonIgnore]
	public Decor Decor { get; private set; }

	public string DecorGuid
	{
		get
		{
			return decorGuid;
		}
	}

	[JsonIgnore]
	public string ElementTitle
	{
		get
		{
			return element != null ? element.Title : "";
		}
	}

	#endregion

	#region Public Methods

	public void Activate(bool state, Control editControl = Control.None)
	{
		// Mode and enabled state are applied before the preview check, so they change even when no
		// preview sprite was given.
		control = editControl;
		enabled = state;

		if(previewSprite == null)
		{
			return;
		}

		if(state)
		{
			if(Sprite == null)
			{
				Sprite = GetComponentInChildren<tk2dBaseSprite>();
			}

			if(Sprite == null)
			{
				return;
			}
			
			previewSprite.SetSprite(Sprite.Collection, Sprite.spriteId);
				
			previewSprite.ForceBuild();

			previewSprite.CachedRenderer.material = Sprite.CachedRenderer.material;

			// Decor previews sort one above the current decor order so they draw in front of
			// placed decor.
			if(Type == ElementType.Decor)
			{
				previewSprite.GetComponent<Renderer>().sortingOrder = DecorSystem.CurrentSortingOrder + 1;
			}
		}

		previewSprite.gameObject.SetActive(state);
	}

	public void DeleteObject()
	{
		// Brush elements are removed through the tile system; decor objects are destroyed
		// directly.
		if(Type == ElementType.Brush)
		{
			tileSystem.EraseTile(tileIndex);
		}
		else
		{
			Destroy(gameObject);			
		}
	}

	public void MoveDecorToBack()
	{
		DecorSystem.MoveDecorToBack(gameObject);
	}

	public void MoveDecorToFront()
	{
		DecorSystem.MoveDecorToFront(gameObject);
	}

	public void IncrementDecorOrder()
	{
		DecorSystem.IncrementDecorOrder(gameObject);
	}

	public void DecrementDecorOrder()
	{
		DecorSystem.DecrementDecorOrder(gameObject);
	}

	#endregion

	#region Update Position & Rotation

	private void Update()
	{	
		if (MouseHelper.GetMouseButtonDown(MouseButton.Left))
		{
			mouseDown = true;
		}

		if(Type == ElementType.Brush)
		{
			// Brushes snap to the tile nearest the camera ray; decor floors the mouse world point
			// to GameConf.SnapValue and keeps its own depth.
			var ray = Camera.main.ScreenPointToRay(Input.mousePosition);

			newIndex = tileSystem.ClosestTileIndexFromRay(ray);
			newPosition = tileSystem.WorldPositionFromTileIndex(newIndex);
		}
		else
		{
			newPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition).FloorTo(GameConf.SnapValue);
			newPosition.z = transform.position.z;
		}

		MovePreview();

		if(mouseDown && MouseHelper.GetMouseButtonUp(MouseButton.Left))
		{
			mouseDown = false;
			switch(control)
			{
				case Control.Copy:
					CopyObject(newIndex);
					break;
				case Control.Move:
					MoveObject(newIndex);
					break;
			}
		}
	}

	private void MovePreview()
	{
		if(Type == ElementType.Brush)
		{
			// For oriented brushes the offset is the local position of the first variation of the
			// orientation closest to the target's neighbours; otherwise the last offset is kept,
			// starting at zero.
			var orientation = (byte)Rotorz.Tile.OrientationUtility.DetermineTileOrientation(tileSystem, newIndex.row, newIndex.column, element.Brush);
			var orientedBrush = element.Brush as OrientedBrush;
			if(orientedBrush != null)
			{
				var findClosestOrientation = orientedBrush.FindClosestOrientation(orientation).GetVariation(0) as GameObject;
				if(findClosestOrientation != null)
				{
					previewOffset = findClosestOrientation.transform.localPosition;
				}
			}

			previewSprite.transform.position = newPosition + previewOffset;
		}
		else
		{
			previewSprite.transform.position = newPosition;
		}

		previewSprite.transform.forward = transform.forward;
	}
	#endregion

	#region Move & Copy

	/// <summary>
	/// A brush move keeps the existing GameObject: it is detached from the old tile data, the old
	/// tile is erased, the target is painted, and the freshly painted object is destroyed and
	/// replaced by the kept one at the painted position.
	/// </summary>
	private void MoveObject(TileIndex newTileIndex)
	{
		GameObject go;
		
		var previousPos = transform.position;
		if(Type == ElementType.Brush)
		{
			var tileData = tileSystem.GetTileOrNull(tileIndex);
			if(tileData == null)
			{
				// No tile at the old index means nothing moves, and the control mode and preview
				// stay as they were.
				return;
			}

			var oldTileExtent = tileData.gameObject.GetComponent<TileExtent>();
			if(oldTileExtent != null)
			{
				oldTileExtent.RemoveChildrenExtents();
			}

			go = tileData.gameObject;
			tileData.gameObject = null;
			tileSystem.EraseTile(tileIndex);
			levelManager.PaintTile(tileSystem, element, newTileIndex, SOLVAZO.LevelEditor.Toolbox.PaintShape.Square, 1u);
			
			var newTileData = tileSystem.GetTileOrNull(newTileIndex);
			if(newTileData != null)
			{
				var tileExtent = newTileData.gameObject.GetComponent<TileExtent>();
				if(tileExtent != null)
				{
					tileExtent.RemoveChildrenExtents();
				}

				var oldPos = newTileData.gameObject.transform.position;
				Destroy(newTileData.gameObject);
				newTileData.gameObject = go;
				newTileData.gameObject.transform.position = oldPos;

				// The kept object's old extent is re-parented to the target index and its children
				// repainted, after the new tile's own extents were removed.
				tileExtent = oldTileExtent;
				if(tileExtent != null)
				{
					tileExtent.ParentIndex = newTileIndex;
					tileExtent.PaintChildrenExtents();
				}
			}

			// Later moves and deletes act on the new tile.
			tileIndex = newTileIndex;
		}
		else
		{
			// Decor moves directly, updates its Decor record found by instance ID, and disables
			// tracking; brush moves leave the component enabled.
			transform.position = newPosition;
			go = gameObject;
			enabled = false;
			
			DecorSystem.GetDecor(gameObject.GetInstanceID()).Position = newPosition;
		}

		if(OnMove != null)
		{
			OnMove(go, Type == ElementType.Brush);
		}
		// Receivers get the position held before the move.
		go.BroadcastMessage("ObjectMovedInEditor", previousPos, SendMessageOptions.DontRequireReceiver);
		
		// Ends the move: further releases do nothing until Activate sets a mode again.
		control = Control.None;
		previewSprite.gameObject.SetActive(false);
	}

	/// <summary>
	/// Brush copies paint the target tile and copy this object's state onto the painted object.
	/// Decor copies instantiate this object and register it with the same guid and flips at the
	/// next sorting order. Control is not reset, so each further release makes another copy.
	/// </summary>
	private void CopyObject(TileIndex ti = default(TileIndex))
	{
		GameObject go;
		if(Type == ElementType.Brush)
		{
			levelManager.PaintTile(tileSystem, element, ti, SOLVAZO.LevelEditor.Toolbox.PaintShape.Square, 1u);
			var tileData = tileSystem.GetTileOrNull(ti);
			if(tileData == null)
			{
				return;
			}

			gameObject.CopyTo(tileData.gameObject);
			go = tileData.gameObject;
		}
		else
		{
			go = Instantiate(gameObject);
			go.transform.position = newPosition;
			go.gameObject.CleanName();
			
			gameObject.CopyTo(go.gameObject);
			DecorSystem.AddDecor(go, decorGuid, DecorSystem.GetNextSortingOrder(), Decor.HFlip, Decor.VFlip);
		}

		if(OnCopy != null)
		{
			OnCopy(go, Type == ElementType.Brush);
			// Sent only when OnCopy has a subscriber.
			go.BroadcastMessage("ObjectCopiedInEditor", true, SendMessageOptions.DontRequireReceiver);
		}
	}

	#endregion

	#region Initialize

	/// <summary>
	/// Sets up a decor element; tile members stay unset.
	/// </summary>
	public void Initialize(DecorSystem system, Decor decor, LevelElement elem, tk2dBaseSprite moverPreview)
	{
		Type = ElementType.Decor;
		element = elem;
		Decor = decor;
		decorGuid = decor.Guid;
		DecorSystem = system;
		previewSprite = moverPreview;
		DecorSystem = system;
	}

	/// <summary>
	/// Sets up a brush element at its current tile index.
	/// </summary>
	public void Initialize(TileSystem system, TileIndex index, LevelElement elem, LevelLoaderManager manager, tk2dBaseSprite moverPreview)
	{
		Type = ElementType.Brush;
		element = elem;
		tileSystem = system;
		tileIndex = index;
		levelManager = manager;
		previewSprite = moverPreview;
	}

	#endregion

	#region Reset

	public void ResetComponents()
	{
		foreach(var componentReset in components)
		{
			componentReset.Reset();
		}
	}

	/// <summary>
	/// The empty set is cached before it is filled. Members come from ReflectionHelper filtered by
	/// SerializeInEditorAttribute, and any marked IgnoreReset, including inherited marks, are
	/// dropped.
	/// </summary>
	private static HashSet<MemberInfo> GetMemberInfos(Type type)
	{
		HashSet<MemberInfo> members;
		if(!cachedInfo.TryGetValue(type, out members))
		{
			members = new HashSet<MemberInfo>();
			cachedInfo[type] = members;

			var memberInfos = ReflectionHelper.GetMembers(type, ResetMemberFlags, new[] { typeof(SerializeInEditorAttribute) });

			foreach(var memberInfo in memberInfos)
			{
				if(memberInfo.IsDefined(typeof(IgnoreResetAttribute), true))
				{
					continue;
				}

				members.Add(memberInfo);
			}
		}

		return members;
	}

	#endregion
}
