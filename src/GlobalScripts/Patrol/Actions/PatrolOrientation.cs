/*
 * Zero-length step that sets the patroller's mover orientation on start; new steps default to
 * Vector3.forward, named "Look Right".
 */
using UnityEngine;

public sealed class PatrolOrientation : PatrolAction
{
	public Vector3 Orientation;

	public override bool Resizable => false;

	public override void OnCreate()
	{
		Name = "Look Right";
		Duration = 0f;
		Orientation = Vector3.forward;
	}

	protected override void OnStart()
	{
		Patroller.Mover.Orientation = Orientation;
	}

	public override void OpenEditor()
	{
		PatrolOrientationUi.Create().Open(this);
	}
}
