/*
 * Editor panel for a teleportation action that edits only its duration; the field is filled at the
 * end of the frame after Open.
 */
using System.Collections;
using UnityEngine;

public sealed class PatrolTeleportationUi : PatrolActionUi<PatrolTeleportation>
{
	public override void Open(PatrolTeleportation action)
	{
		Action = action;
		StartCoroutine(InitializeAfter(action));
	}

	public IEnumerator InitializeAfter(PatrolTeleportation action)
	{
		yield return Wait.ForEndOfFrame;
		durationField.text = Action.Duration.ToString();
	}

	public void SetTeleportationDuration(string duration)
	{
		if (float.TryParse(duration, out var result))
		{
			SetTeleportationDuration(result);
		}
	}

	public void SetTeleportationDuration(float duration)
	{
		// Negative values are clamped to 0, but unlike the base SetDuration the field text is not
		// rewritten.
		Action.Duration = Mathf.Max(0f, duration);
		NotifyChanges();
	}

	public static PatrolTeleportationUi Create()
	{
		PatrolTeleportationUi patrolTeleportationUi = Object.Instantiate(Resources.Load<PatrolTeleportationUi>("Prefabs/Patrol/PatrolTeleportationUi"));
		SetParent(patrolTeleportationUi.transform);
		return patrolTeleportationUi;
	}
}
