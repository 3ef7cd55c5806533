using System.Collections.Generic; 
using System.Linq; 
using UnityEngine; 
using UnityEngine.EventSystems; 
using UnityEngine.UI; 

public static class MouseHelper 
{
	static readonly int ignoreClickLayer = Layer.IgnoreRaycast.ToLayer(); 

	public static GraphicRaycaster GraphicRaycaster;

	static bool preventClick; 
	static PointerEventData pointerData; 
	static readonly List<RaycastResult> raycastResults = new List<RaycastResult>(); 

	// Add a proxy for Input.GetMouseButton.
	public static bool GetMouseButton(MouseButton button, bool ignoreLegacyGui = false, bool ignoreGui = false)
	{
		// ignoreLegacyGui bypasses every check, including PreventSceneClick.
		return (ignoreLegacyGui || IsMouseUseable(ignoreGui)) && Input.GetMouseButton((int) button); 
	}

	public static bool GetMouseButtonDown(MouseButton button, bool ignoreLegacyGui = false, bool ignoreGui = false) 
	{ 
		return (ignoreLegacyGui || IsMouseUseable(ignoreGui)) && Input.GetMouseButtonDown((int) button); 
	} 

	public static bool GetMouseButtonUp (MouseButton button, bool ignoreLegacyGui = false, bool ignoreGui = false) 
	{ 
		return (ignoreLegacyGui || IsMouseUseable(ignoreGui)) && Input.GetMouseButtonUp((int)button); 
	} 

	/* 
	 * When the user is hovering the cursor on a panel, we must deactivate clicks on the scene
	 * to prevent "ghost selection" when trying to drag & drop an object in a panel.
	 */
	public static bool IsMouseUseable(bool ignoreGui = false)
	{
		if (ignoreGui)
		{
			// With ignoreGui, only preventClick is consulted. GUI hover and cursor visibility are
			// not.
			return !preventClick; 
		}

		var isOverGui = EventSystem.current != null && EventSystem.current.IsPointerOverGameObject(); 
		if (isOverGui) 
		{
			EventSystem.current.RaycastAll(GetMousePointerEventData(), raycastResults);
			RaycastResult firstRaycast = FindFirstRaycast(raycastResults);
			// Hovering GUI blocks scene clicks only if the topmost active hit is not tagged
			// IgnoreUiRaycast and not on the IgnoreRaycast layer.
			isOverGui = firstRaycast.gameObject != null && firstRaycast.gameObject.tag != "IgnoreUiRaycast" && firstRaycast.gameObject.layer != ignoreClickLayer;
		} 
		
		// A hidden cursor also disables scene clicks.
		return !preventClick && !isOverGui && Cursor.visible; 
	}

	/// <summary> 
	/// Allows to retrieve all objects pointed by the mouse.
	/// </summary> 
	public static List<RaycastResult> GetPointedObjects(PointerEventData data) 
	{ 
		EventSystem.current.RaycastAll(data, raycastResults);
		// Returns the shared list. The next raycast here, including from IsMouseUseable,
		// overwrites it, so copy it to keep results.
		return raycastResults; 
	} 

	private static PointerEventData GetMousePointerEventData()
	{ 
		if (pointerData == null)
		{
			pointerData = new PointerEventData(EventSystem.current); 
		}
		// One PointerEventData is reused, so Reset clears state from the previous query.
		pointerData.Reset();
		pointerData.position = Input.mousePosition;
		// Delta is always zero.
		pointerData.delta = pointerData.position - pointerData.position;
		pointerData.scrollDelta = Input.mouseScrollDelta;
		return pointerData;
	}

	private static RaycastResult FindFirstRaycast(List<RaycastResult> candidates) 
	{
		int count = candidates.Count; 
		for (int i = 0; i < count; i++) 
		{
			var go = candidates[i].gameObject;
			if (go != null && go.activeInHierarchy) 
			{
				return candidates[i]; 
			} 
		} 

		// A default result has a null gameObject, which IsMouseUseable treats as not over GUI.
		return new RaycastResult();
	} 

	/// <summary> 
	/// Prevents the lockout of the mouse.
	/// Some widgets (eg: Orthographic camera) needs the user to be able to 
	/// act down after the cursor was released from the control's limits.
	/// </summary> 
	public static void PreventSceneClick(bool state) 
	{ 
		MouseHelper.preventClick = state; 
	} 

	/// <summary> 
	/// Determines if the cursor is over the screen  
	/// </summary> 
	public static bool IsMouseInViewport()
	{
		// Bounds are inclusive, so x equal to Screen.width counts as inside.
		return Input.mousePosition.x >= 0 && Input.mousePosition.x <= Screen.width && Input.mousePosition.y >= 0 && Input.mousePosition.y <= Screen.height;
	}
}
