/*
 * Editor panel for a behaviour action: two dropdowns choose a Control value, one for ignoring
 * senses and one for allowing movement. Both share one static option list built from Control's
 * names on the first Open.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class PatrolBehaviourUi : PatrolActionUi<PatrolBehaviour>
{
	[SerializeField]
	private Dropdown sensesField;

	[SerializeField]
	private Dropdown movementsField;

	private static List<Dropdown.OptionData> controlsOptionData;

	public override void Open(PatrolBehaviour action)
	{
		Action = action;
		if (controlsOptionData == null)
		{
			controlsOptionData = new List<Dropdown.OptionData>();
			foreach (string name in EnumUtils.GetNames<Control>())
			{
				controlsOptionData.Add(new Dropdown.OptionData(name));
			}
		}
		sensesField.options = controlsOptionData;
		sensesField.SelectItem((int)Action.IgnoreSenses);
		movementsField.options = controlsOptionData;
		movementsField.SelectItem((int)Action.AllowMovements);
	}

	public void SetIgnoreSenses(int control)
	{
		// The dropdown index is cast straight to Control, so this relies on each name's position
		// matching its member's numeric value.
		Action.IgnoreSenses = (Control)control;
		NotifyChanges();
	}

	public void SetAllowMovements(int control)
	{
		Action.AllowMovements = (Control)control;
		NotifyChanges();
	}

	public static PatrolBehaviourUi Create()
	{
		PatrolBehaviourUi patrolBehaviourUi = Object.Instantiate(Resources.Load<PatrolBehaviourUi>("Prefabs/Patrol/PatrolBehaviourUi"));
		SetParent(patrolBehaviourUi.transform);
		return patrolBehaviourUi;
	}
}
