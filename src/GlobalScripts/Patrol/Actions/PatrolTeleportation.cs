/*
 * Resizable step that moves the patroller to the next waypoint on start. If the move succeeds, it
 * marks the patroller as teleporting and deactivates its behaviour until the step completes or is
 * interrupted.
 */
using UnityEngine;

public sealed class PatrolTeleportation : PatrolAction
{
	public override bool Resizable => true;

	public override void OnCreate()
	{
		Name = "Teleport To Next Waypoint";
	}

	protected override void OnStart()
	{
		if (Patroller.TeleportToNextWaypoint())
		{
			Patroller.IsTeleporting = true;
			Patroller.Character.Behaviour.SetActive(active: false);
		}
		else
		{
			Debug.Log("Patroller: Cannot Teleport to next waypoint");
		}
	}

	/// <summary>
	/// Clears the flag and reactivates the behaviour even when the teleport failed.
	/// </summary>
	protected override bool OnComplete()
	{
		Patroller.IsTeleporting = false;
		Patroller.Character.Behaviour.SetActive(active: true);
		return true;
	}

	protected override void OnInterrupt()
	{
		Patroller.IsTeleporting = false;
		Patroller.Character.Behaviour.SetActive(active: true);
	}

	public override void OpenEditor()
	{
		PatrolTeleportationUi.Create().Open(this);
	}
}
