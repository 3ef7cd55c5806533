/*
 * Editor panel for an activation action: a toggle sets whether the patroller is activated and
 * renames the action to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class PatrolActivationUi : PatrolActionUi<PatrolActivation>
{
	[SerializeField]
	private Toggle activateField;

	/// <summary>
	/// This replaces the base Open, so the duration field is not filled here.
	/// </summary>
	public override void Open(PatrolActivation action)
	{
		Action = action;
		activateField.isOn = Action.Activate;
	}

	public void SetActivation(bool state)
	{
		Action.Activate = state;
		Action.Name = (Action.Activate ? "Set Active" : "Set Inactive");
		NotifyChanges();
	}

	public static PatrolActivationUi Create()
	{
		PatrolActivationUi patrolActivationUi = Object.Instantiate(Resources.Load<PatrolActivationUi>("Prefabs/Patrol/PatrolActivationUi"));
		SetParent(patrolActivationUi.transform);
		return patrolActivationUi;
	}
}
