/// <summary>
/// Zero-length step that, on start, sets or toggles whether the patroller ignores its senses and
/// whether its mover is frozen. On, Off and Toggle each choose a branch; any other Control value
/// leaves that setting unchanged.
/// </summary>
public sealed class PatrolBehaviour : PatrolAction
{
	public Control IgnoreSenses;

	public Control AllowMovements;

	public override bool Resizable => false;

	public override void OnCreate()
	{
		Name = "Behaviour Control";
		Duration = 0f;
	}

	protected override void OnStart()
	{
		switch (IgnoreSenses)
		{
		case Control.On:
			Patroller.Character.Behaviour.IgnoreSenses(false);
			break;
		case Control.Off:
			Patroller.Character.Behaviour.IgnoreSenses();
			break;
		case Control.Toggle:
			Patroller.Character.Behaviour.IgnoreSenses(!Patroller.Character.Behaviour.SensesIgnored);
			break;
		}
		switch (AllowMovements)
		{
		case Control.On:
			Patroller.Character.Behaviour.Mover.Freeze(freeze: false);
			break;
		case Control.Off:
			Patroller.Character.Behaviour.Mover.Freeze();
			break;
		case Control.Toggle:
			// Freezing when the mover is enabled, and unfreezing when it is not, flips the current
			// state.
			Patroller.Character.Behaviour.Mover.Freeze(Patroller.Character.Behaviour.Mover.enabled);
			break;
		}
	}

	public override void OpenEditor()
	{
		PatrolBehaviourUi.Create().Open(this);
	}
}
