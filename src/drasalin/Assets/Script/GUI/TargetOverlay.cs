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
			Vector3 vector = Offset;
			if (Target.forward != Vector3.forward)
			{
				vector.x = 0f - vector.x;
			}
			if (overlayType == OverlayType.ScreenSpace)
			{
				Vector3 vector2 = Camera.main.WorldToScreenPoint(Target.position + vector);
				vector2.x -= (float)Screen.width / 2f;
				vector2.y -= (float)Screen.height / 2f;
				float num = (float)ComponentSingleton<GameHud>.Instance.CanvasScaler.referenceResolution.y / (float)Screen.height;
				base.transform.localPosition = new Vector2(vector2.x * num, vector2.y * num);
			}
			else
			{
				base.transform.position = Target.position + vector;
			}
		}
		else
		{
			Target = null;
		}
	}
}
