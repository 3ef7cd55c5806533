/// <summary>
/// Zero-length, non-resizable step that activates or deactivates the patroller on start, according
/// to Activate.
/// </summary>
public sealed class PatrolActivation : PatrolAction
{
	public bool Activate = true;

	public override bool Resizable => false;

	public override void OnCreate()
	{
		Name = "Set Active";
		Duration = 0f;
	}

	protected override void OnStart()
	{
		Patroller.SetActive(Activate);
	}

	public override void OpenEditor()
	{
		PatrolActivationUi.Create().Open(this);
	}
}
