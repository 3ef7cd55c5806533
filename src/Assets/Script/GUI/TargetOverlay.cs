/*
 * Keeps a UI element over a Transform, running in Update or LateUpdate as updateMode chooses. On
 * creation and spawn it reparents itself under the HUD's world- or screen-space canvas.
 */
using UnityEngine;

public class TargetOverlay : BaseComponent
{
	public enum OverlayType
	{
		WorldSpace,
		ScreenSpace
	}

	public enum Mode
	{
		Update,
		LateUpdate
	}

	[SerializeField]
	private Mode updateMode = Mode.LateUpdate;

	[SerializeField]
	private Transform target;

	[SerializeField]
	private Vector2 offset;

	[SerializeField]
	private OverlayType overlayType;

	public Transform Target
	{
		get
		{
			return target;
		}
		set
		{
			target = value;
		}
	}

	public Vector2 Offset
	{
		get
		{
			return offset;
		}
		set
		{
			offset = value;
		}
	}

	protected override void OnCreate()
	{
		OnSpawned();
	}

	private void OnSpawned()
	{
		Canvas canvas = ((overlayType != OverlayType.WorldSpace) ? ComponentSingleton<GameHud>.Instance.ScreenSpaceCanvas : ComponentSingleton<GameHud>.Instance.WorldSpaceCanvas);
		base.transform.SetParent(canvas.transform, false);
		base.transform.localScale = Vector3.one;
	}

	private void Update()
	{
		UpdatePosition(Mode.Update);
	}

	private void LateUpdate()
	{
		UpdatePosition(Mode.LateUpdate);
	}

	private void UpdatePosition(Mode currentMode)
	{
		if (updateMode != currentMode)
		{
			return;
		}
		if (Target != null && Target.gameObject.activeInHierarchy)
		{
			Vector3 targetOffset = Offset;
			if (Target.forward != Vector3.forward)
			{
				// The horizontal offset is mirrored whenever the target doesn't face world
				// forward.
				targetOffset.x = 0f - targetOffset.x;
			}
			if (overlayType == OverlayType.ScreenSpace)
			{
				Vector3 screenPosition = Camera.main.WorldToScreenPoint(Target.position + targetOffset);
				// Makes the pixel position relative to the screen centre.
				screenPosition.x -= Screen.width / 2f;
				screenPosition.y -= Screen.height / 2f;
				// Example: reference height 1080 on a 2160-pixel screen gives 0.5, so 400 pixels
				// right of centre becomes local x 200.
				float canvasScale = ComponentSingleton<GameHud>.Instance.CanvasScaler.referenceResolution.y / Screen.height;
				base.transform.localPosition = new Vector2(screenPosition.x * canvasScale, screenPosition.y * canvasScale);
			}
			else
			{
				base.transform.position = Target.position + targetOffset;
			}
		}
		else
		{
			// Clearing Target makes later frames skip positioning until a new target is set.
			Target = null;
		}
	}
}
