/*
 * Zero-length step that spawns a pooled dialogue bubble with the localized text and shows it over
 * the patroller at its dialogue offset plus Offset.
 */
using UnityEngine;

public sealed class PatrolDialogue : PatrolAction
{
	public LocalizableString Text = new LocalizableString();

	public float DialogueDuration;

	public bool PlayVoice = true;

	public Vector2 Offset;

	public override bool Resizable => false;

	public override void OnCreate()
	{
		Name = "Dialogue";
		Duration = 0f;
	}

	protected override void OnStart()
	{
		Patroller.SetRendererActive(active: true);
		Dialogue component = ComponentSingleton<GamePoolManager>.Instance.Spawn("Dialogue").GetComponent<Dialogue>();
		component.SetText(Text, DialogueDuration);
		// When PlayVoice is false, the voice value cast from 0 is passed instead of the
		// patroller's own voice.
		component.Show(Patroller, Patroller.DialogueOffset + Offset, (Voice)(PlayVoice ? ((int)Patroller.Voice) : 0));
	}

	protected override bool OnComplete()
	{
		return true;
	}

	public override void OpenEditor()
	{
		PatrolDialogueUi.Create().Open(this);
	}
}
