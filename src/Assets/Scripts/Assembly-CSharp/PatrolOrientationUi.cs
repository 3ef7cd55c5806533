/*
 * Editor panel for an orientation action: two toggles make the patroller face left (stored as
 * Vector3.back) or right (stored as Vector3.forward) and rename the action to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class PatrolOrientationUi : PatrolActionUi<PatrolOrientation>
{
	[SerializeField]
	private Toggle leftToggle;

	[SerializeField]
	private Toggle rightToggle;

	public override void Open(PatrolOrientation action)
	{
		Action = action;
		// Any orientation other than exactly Vector3.back is shown as right.
		if (Action.Orientation == Vector3.back)
		{
			leftToggle.isOn = true;
		}
		else
		{
			rightToggle.isOn = true;
		}
	}

	public void SetLeftOrientation()
	{
		Action.Orientation = Vector3.back;
		Action.Name = "Look Left ";
		NotifyChanges();
	}

	public void SetRightOrientation()
	{
		Action.Orientation = Vector3.forward;
		Action.Name = "Look Right";
		NotifyChanges();
	}

	public static PatrolOrientationUi Create()
	{
		PatrolOrientationUi patrolOrientationUi = Object.Instantiate(Resources.Load<PatrolOrientationUi>("Prefabs/Patrol/PatrolOrientationUi"));
		SetParent(patrolOrientationUi.transform);
		return patrolOrientationUi;
	}
}
