/*
 * Zero-length step that turns the patroller's aim toward Angle over SetAngleDuration, with
 * animation events enabled, and stops aiming when the step completes.
 */
using UnityEngine;

public sealed class PatrolAim : PatrolAction
{
	public bool ResetAngleOnStart;

	public float Angle;

	public float SetAngleDuration;

	public float StayDuration;

	public bool PlayStartAim;

	public bool PlayStopAim;

	public bool ResetVisionOnComplete;

	public override bool Resizable => false;

	public override void OnCreate()
	{
		Name = "Aim";
		Duration = 0f;
	}

	protected override void OnStart()
	{
		Patroller.SetRendererActive(active: true);
		// Optionally clears the vision cone's leftover deviation before the new aim begins.
		if (ResetAngleOnStart)
		{
			Patroller.Character.Behaviour.VisionCone.DeviationAngle = 0f;
		}
		Patroller.Animator.EnableAnimationEvents(true);
		Patroller.Character.Behaviour.AimToward(Angle, false, SetAngleDuration, PlayStartAim, true, true, new Range(-0.75f, 0.75f), 2f, true, null);
	}

	/// <summary>
	/// Optionally plays the stop animation and resets vision, then reports completion.
	/// </summary>
	protected override bool OnComplete()
	{
		Patroller.Character.Behaviour.StopAiming(PlayStopAim, ResetVisionOnComplete);
		return true;
	}

	public override void OpenEditor()
	{
		PatrolAimUi.Create().Open(this);
	}
}
