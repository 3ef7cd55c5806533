/*
 * Moves and zooms this camera in step with a reference camera to create parallax. Each LateUpdate
 * applies the reference camera's change since the last frame, scaled per axis, then records the
 * new state as the baseline.
 */
using UnityEngine;
using UnityEngine.Serialization;

[RequireComponent(typeof(Camera))]
public class Parallax : BaseComponent
{
	[SerializeField] Camera referenceCamera = default;
	[SerializeField] [FormerlySerializedAs("TranslationScale")] Vector2 translationScale = new Vector2(1, 1);
	[SerializeField] [Min(0)] [FormerlySerializedAs("ZoomScale")] float zoomScale = 1;

	Camera camera = default;

	Transform camTransform = default;
	Vector3 previousPosition;
	float previousZoom;

	public Vector2 TranslationScale
	{
		get { return translationScale; }
	}



	// ********************
	// Awake Region Methods

	protected override void OnAwake()
	{
		camera = GetComponent<Camera>();

		if (referenceCamera == null)
			referenceCamera = Camera.main;

		camTransform = referenceCamera.transform;

		UpdatePreviousSize();
	}

	// ********************
	// Unity Methods

	private void LateUpdate()
	{
		UpdatePosition();
		UpdateZoom();
		UpdatePreviousSize();
	}

	void UpdatePosition()
	{
		// The offset is the reverse of the reference movement. For example, if the reference moves
		// +2 on x with a scale of 0.5, this object moves -1.
		float x = (previousPosition.x - camTransform.position.x) * TranslationScale.x;
		float y = (previousPosition.y - camTransform.position.y) * TranslationScale.y;

		float xPos = transform.position.x + x;
		float yPos = transform.position.y + y;

		Vector3 newPosition = new Vector3(xPos, yPos, transform.position.z);
		transform.position = newPosition;
	}

	void UpdateZoom()
	{
		float zoom = referenceCamera.orthographicSize - previousZoom;
		// The scaled size change is added to this camera's own size rather than copied; a +1
		// change with zoomScale 0.5 adds 0.5.
		camera.orthographicSize += zoom * zoomScale;
	}

	void UpdatePreviousSize()
	{
		previousPosition = camTransform.position;
		previousZoom = referenceCamera.orthographicSize;
	}
}
