/*
 * Settings panel for a waypoint timeline: it edits play mode, loop mode, loop count and loop
 * section directly on the WaypointSettings object passed to Initialize. After each mode change,
 * UpdateUi enables only the fields that mode uses. Level-editor input is off while the panel
 * exists. The panel places itself under the timeline's item editor container in the same way as
 * the patrol action panels.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Utilities;
using UnityEngine;
using UnityEngine.UI;

public sealed class WaypointSettingsUi : TimelineSettingsUi
{
	private WaypointSettings settings;

	[SerializeField]
	private Dropdown playModeField;

	[SerializeField]
	private Dropdown loopModeField;

	[SerializeField]
	private InputField loopCountField;

	[SerializeField]
	private InputField loopSectionField;

	/// <summary>
	/// Built once from LoopMode's names and reused by every panel; dropdown indices are cast back
	/// to LoopMode.
	/// </summary>
	private static List<Dropdown.OptionData> loopModeOptionData;

	protected override void OnAwake()
	{
		LevelEditorManager.EnableInputs(enabled: false);
	}

	public void Initialize(WaypointSettings settings)
	{
		this.settings = settings;
		playModeField.SelectItem((int)settings.Play);
		if (loopModeOptionData == null)
		{
			loopModeOptionData = new List<Dropdown.OptionData>();
			foreach (string name in EnumUtils.GetNames<WaypointSettings.LoopMode>())
			{
				loopModeOptionData.Add(new Dropdown.OptionData(name));
			}
		}
		loopModeField.options = loopModeOptionData;
		loopModeField.SelectItem((int)settings.Loop);
		loopCountField.text = settings.LoopCount.ToString();
		loopSectionField.text = settings.LoopSection.ToString();
		UpdateUi();
	}

	public void SetPlayMode(int play)
	{
		settings.Play = (WaypointSettings.PlayMode)play;
		UpdateUi();
	}

	public void SetLoopMode(int loop)
	{
		settings.Loop = (WaypointSettings.LoopMode)loop;
		UpdateUi();
	}

	public void SetLoopCount(string count)
	{
		if (int.TryParse(count, out var result))
		{
			// There is always at least one loop: 0 or -3 is stored as 1. Text that cannot be
			// parsed leaves the count unchanged, and the field reverts to it.
			settings.LoopCount = Mathf.Max(result, 1);
		}
		loopCountField.text = settings.LoopCount.ToString();
	}

	public void SetLoopSection(string start)
	{
		if (int.TryParse(start, out var result))
		{
			settings.LoopSection = result;
			// The field is refreshed after this call, so it shows the section index as
			// EnforceSectionIndex leaves it.
			settings.EnforceSectionIndex();
		}
		loopSectionField.text = settings.LoopSection.ToString();
	}

	/// <summary>
	/// This only destroys the panel; input comes back through OnDestroy.
	/// </summary>
	public void Close()
	{
		Object.Destroy(base.gameObject);
	}

	private void UpdateUi()
	{
		// Once and MultipleSection disable all three loop fields. Loop and LoopSection enable the
		// loop-mode menu and enable the count only for Manual looping, and only LoopSection
		// enables the section field.
		switch (settings.Play)
		{
		case WaypointSettings.PlayMode.Once:
			loopModeField.interactable = false;
			loopCountField.interactable = false;
			loopSectionField.interactable = false;
			break;
		case WaypointSettings.PlayMode.Loop:
			loopModeField.interactable = true;
			loopCountField.interactable = settings.Loop == WaypointSettings.LoopMode.Manual;
			loopSectionField.interactable = false;
			break;
		case WaypointSettings.PlayMode.LoopSection:
			loopModeField.interactable = true;
			loopCountField.interactable = settings.Loop == WaypointSettings.LoopMode.Manual;
			loopSectionField.interactable = true;
			break;
		case WaypointSettings.PlayMode.MultipleSection:
			loopModeField.interactable = false;
			loopCountField.interactable = false;
			loopSectionField.interactable = false;
			break;
		}
	}

	public void OnDestroy()
	{
		if (!ApplicationClosing)
		{
			LevelEditorManager.EnableInputs(enabled: true);
		}
	}

	public static WaypointSettingsUi Create()
	{
		WaypointSettingsUi waypointSettingsUi = Object.Instantiate(Resources.Load<WaypointSettingsUi>("Prefabs/Patrol/WaypointSettingsUi"));
		SetParent(waypointSettingsUi.transform);
		return waypointSettingsUi;
	}

	private static void SetParent(Transform transform)
	{
		(transform as RectTransform).SetParent(ComponentSingleton<TimelineManager>.Instance.ItemEditorContainer);
		(transform as RectTransform).localScale = Vector3.one;
		(transform as RectTransform).offsetMin = Vector2.zero;
		(transform as RectTransform).offsetMax = Vector2.zero;
	}
}
