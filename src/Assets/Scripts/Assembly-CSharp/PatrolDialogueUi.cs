/*
 * Editor panel for a dialogue action: it picks a localization key from the Dialogues category or
 * takes free text, and sets display duration, voice playback and on-screen offset. Open hands the
 * filling of the controls to a coroutine that spans two end-of-frame waits. The coroutine ends
 * with SetLocalize, which decides which input is editable.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public sealed class PatrolDialogueUi : PatrolActionUi<PatrolDialogue>
{
	[SerializeField]
	private Dropdown keyMenu;

	[SerializeField]
	private Toggle localizeField;

	[SerializeField]
	private Toggle voiceField;

	[SerializeField]
	private InputField dialogueField;

	[SerializeField]
	private InputField offsetXField;

	[SerializeField]
	private InputField offsetYField;

	private static List<string> dialogues;

	protected override void OnCreate()
	{
		if (dialogues == null)
		{
			// Loaded once and kept statically. The menu shows each key with its Dialogues/ prefix
			// removed, in the same order, so menu indices map back into this list.
			dialogues = ComponentSingleton<LanguageManager>.Instance.GetTermsByCategory("Dialogues");
		}
		keyMenu.options = dialogues.Select((string dialogue) => new Dropdown.OptionData(dialogue.Replace("Dialogues/", ""))).ToList();
	}

	public override void Open(PatrolDialogue action)
	{
		Action = action;
		StartCoroutine(InitializeAfter());
	}

	public IEnumerator InitializeAfter()
	{
		keyMenu.SelectItem(Action.Text.Key);
		yield return Wait.ForEndOfFrame;
		durationField.text = Action.DialogueDuration.ToString();
		localizeField.isOn = Action.Text.Localize;
		voiceField.isOn = Action.PlayVoice;
		// Offsets are shown with three decimals, so 1.5 appears as 1.500.
		offsetXField.text = Action.Offset.x.ToString("0.000");
		offsetYField.text = Action.Offset.y.ToString("0.000");
		yield return Wait.ForEndOfFrame;
		// SetLocalize does not fire OnChange, so this final refresh does not mark the action as
		// edited.
		SetLocalize(Action.Text.Localize);
	}

	public void SetDialogueDuration(string duration)
	{
		if (float.TryParse(duration, out var result))
		{
			SetDialogueDuration(result);
		}
	}

	public void SetDialogueDuration(float duration)
	{
		Action.DialogueDuration = Mathf.Max(0f, duration);
		NotifyChanges();
	}

	public void SetDialogueKey(int keyIndex)
	{
		Action.Text.Key = dialogues[keyIndex];
		UpdateText();
		NotifyChanges();
	}

	public void SetDialogue(string text)
	{
		Action.Text.Content = text;
		NotifyChanges();
	}

	public void SetOffsetX(string text)
	{
		if (float.TryParse(text, out var result))
		{
			Action.Offset.x = result;
			NotifyChanges();
		}
	}

	public void SetOffsetY(string text)
	{
		if (float.TryParse(text, out var result))
		{
			Action.Offset.y = result;
			NotifyChanges();
		}
	}

	public void SetLocalize(bool state)
	{
		Action.Text.Localize = state;
		keyMenu.interactable = state;
		dialogueField.interactable = !state;
		UpdateText();
	}

	private void UpdateText()
	{
		// Keys with the Dialogues/ prefix show their localized text. Any other key gets its
		// category set to Dialogues and shows the stored free text.
		if (Action.Text.Key.StartsWith("Dialogues/"))
		{
			dialogueField.text = ComponentSingleton<LanguageManager>.Instance.GetText(Action.Text.Key);
			return;
		}
		Action.Text.Category = "Dialogues";
		dialogueField.text = Action.Text.Content;
	}

	public void SetPlayVoice(bool state)
	{
		Action.PlayVoice = state;
	}

	public static PatrolDialogueUi Create()
	{
		PatrolDialogueUi patrolDialogueUi = Object.Instantiate(Resources.Load<PatrolDialogueUi>("Prefabs/Patrol/PatrolDialogueUi"));
		SetParent(patrolDialogueUi.transform);
		return patrolDialogueUi;
	}
}
