/*
 * Drives a security camera's animation clips and its field-of-view cone. Activation and
 * deactivation play clips and show or hide the cone. Breaking cannot be undone and switches the
 * trigger off. While active, the cone copies the detector's angle and distance every frame, and
 * detection changes tween the cone's colour.
 */
using DG.Tweening;
using UnityEngine;

public class CameraAnimationController : BaseAnimationController
{
	protected override void OnCreate()
	{
		this.FovRenderer.Color = this.DefaultColor;
	}

	public void Breaks()
	{
		// Once broken, the camera stays broken: later calls to Breaks and OnDeactivate do nothing,
		// and OnActivate only switches CameraTrigger off.
		if (!this.broken)
		{
			this.broken = true;
			this.Play("camera_breaks", null, false, true);
			base.GetComponent<Trigger>().SetInactive();
			this.isActive = false;
			this.FovRenderer.enabled = false;
		}
	}

	public void OnActivate()
	{
		if (!this.broken)
		{
			this.Play("camera", null, false, true);
			this.FovRenderer.enabled = (this.isActive = true);
		}
		else
		{
			this.CameraTrigger.SetInactive();
		}
	}

	public void OnDeactivate()
	{
		if (!this.broken)
		{
			this.Play("camera_off", null, false, true);
			this.FovRenderer.enabled = (this.isActive = false);
		}
	}

	public void Update()
	{
		if (this.isActive && !this.broken)
		{
			// The cone follows the detector every frame, so changes to the detector's angle or
			// range show up without any extra call.
			this.FovRenderer.Angle = this.Detector.Angle;
			this.FovRenderer.Distance = this.Detector.Distance;
		}
	}

	public void SetDetecting()
	{
		if (this.isActive && !this.broken)
		{
			this.UpdateColor(this.DetectColor);
		}
	}

	public void SetNotDetecting()
	{
		if (this.isActive && !this.broken)
		{
			this.UpdateColor(this.DefaultColor);
		}
	}

	public void UpdateColor(Color color)
	{
		// Tweens from the cone's current colour to the target over 0.5 seconds with a quintic
		// ease-in.
		DOTween.To(() => this.FovRenderer.Color, delegate(Color value)
		{
			this.FovRenderer.Color = value;
		}, color, 0.5f).SetEase(Ease.InQuint);
	}

	public RayConeDetection Detector;

	public Trigger CameraTrigger;

	public FieldOfViewRenderer FovRenderer;

	public Color DefaultColor;

	public Color DetectColor;

	private bool isActive = true;

	private bool isDetecting;

	private Timer detectionTimer;

	private bool broken;
}
