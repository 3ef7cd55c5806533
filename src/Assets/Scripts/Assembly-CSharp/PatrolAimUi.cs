/*
 * Editor panel for an aim action: it sets a target angle limited to the character's vision range,
 * a turn time, a hold time and start/stop flags. The action's total Duration is worked out from
 * the two times rather than edited directly.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PatrolAimUi : PatrolActionUi<PatrolAim>
{
	[SerializeField]
	protected Slider angleSlider;

	[SerializeField]
	private Toggle resetStartAngleoggle;

	[SerializeField]
	protected InputField angleField;

	[SerializeField]
	protected InputField angleDurationField;

	[SerializeField]
	protected InputField stayDurationField;

	[SerializeField]
	private Toggle playStartAimToggle;

	[SerializeField]
	private Toggle playStopAimToggle;

	private Range angleRange;

	/// <summary>
	/// Open does not call the base, so durationField is left as the prefab has it.
	/// </summary>
	public override void Open(PatrolAim action)
	{
		Action = action;
		HumanBehaviour humanBehaviour = Action.Patroller.Character.Behaviour as HumanBehaviour;
		// Characters whose behaviour is not a HumanBehaviour fall back to a range of -90 to 90,
		// and the slider is bounded by whichever range is chosen.
		angleRange = ((humanBehaviour != null) ? humanBehaviour.SharedAsset.VisionAngleRange : new Range(-90f, 90f));
		angleSlider.minValue = angleRange.MinValue;
		angleSlider.maxValue = angleRange.MaxValue;
		angleSlider.value = Action.Angle;
		angleField.text = Action.Angle.ToString();
		resetStartAngleoggle.isOn = Action.ResetAngleOnStart;
		angleDurationField.text = Action.SetAngleDuration.ToString();
		stayDurationField.text = Action.StayDuration.ToString();
		playStartAimToggle.isOn = Action.PlayStartAim;
		playStopAimToggle.isOn = Action.PlayStopAim;
	}

	public void SetAngle(string angle)
	{
		if (float.TryParse(angle, out var result))
		{
			SetAngle(result);
		}
	}

	public void SetAngle(float angle)
	{
		// The angle is clamped to the range chosen in Open, so with -90 to 90 a typed 120 is
		// stored and shown as 90 on both the slider and the field.
		Action.Angle = Mathf.Clamp(angle, angleRange.MinValue, angleRange.MaxValue);
		angleSlider.value = Action.Angle;
		angleField.text = Action.Angle.ToString();
		NotifyChanges();
	}

	public void SetAngleDuration(string duration)
	{
		if (float.TryParse(duration, out var result))
		{
			SetAngleDuration(result);
		}
	}

	public void SetAngleDuration(float duration)
	{
		Action.SetAngleDuration = Mathf.Max(0f, duration);
		angleDurationField.text = Action.SetAngleDuration.ToString();
		UpdateDuration();
		NotifyChanges();
	}

	public void SetStayDuration(string duration)
	{
		if (float.TryParse(duration, out var result))
		{
			SetStayDuration(result);
		}
	}

	public void SetStayDuration(float duration)
	{
		Action.StayDuration = Mathf.Max(0f, duration);
		stayDurationField.text = Action.StayDuration.ToString();
		UpdateDuration();
		NotifyChanges();
	}

	public void ResetStartAngle(bool state)
	{
		Action.ResetAngleOnStart = state;
		NotifyChanges();
	}

	public void SetStartAim(bool state)
	{
		Action.PlayStartAim = state;
		NotifyChanges();
	}

	public void SetStopAim(bool state)
	{
		Action.PlayStopAim = state;
		NotifyChanges();
	}

	public static PatrolAimUi Create()
	{
		PatrolAimUi patrolAimUi = UnityEngine.Object.Instantiate(Resources.Load<PatrolAimUi>("Prefabs/Patrol/PatrolAimUi"));
		SetParent(patrolAimUi.transform);
		return patrolAimUi;
	}

	private void UpdateDuration()
	{
		// Total time is turn time plus hold time, so 0.5 + 2 gives 2.5. Both setters call this
		// before notifying, so listeners see the new total.
		Action.Duration = Action.SetAngleDuration + Action.StayDuration;
	}
}
