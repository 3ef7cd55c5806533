/*
 * Each frame, when this object's screen point lies inside Detector as seen by the UI camera, moves
 * Target and then itself to the end of their siblings and sets Container's local x back to 0.
 */
using DG.Tweening;
using UnityEngine;

public class ScrollRecycler : BaseComponent {
	public RectTransform Target;
	public RectTransform Container;
	public RectTransform Detector;

	public void Update() {
		var cameraManager = ComponentSingleton<CameraManager>.Instance;
		var camera = cameraManager.UiCamera;
		var screenPosition = RectTransformUtility.WorldToScreenPoint(camera, transform.position);


		if(RectTransformUtility.RectangleContainsScreenPoint(Detector, screenPosition, camera)) {
			Target.SetSiblingIndex(int.MaxValue);
			transform.SetSiblingIndex(int.MaxValue);

			Container.SetLocalX(0);
		}
	}
}
