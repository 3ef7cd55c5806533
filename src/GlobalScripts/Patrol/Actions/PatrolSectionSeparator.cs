/// <summary>
/// Zero-length marker that ends a patrol section. ShouldLoop repeats the section forever in Forever
/// mode, or a counted number of times in Manual mode.
/// </summary>
public sealed class PatrolSectionSeparator : PatrolAction
{
	public enum LoopMode
	{
		Manual,
		Forever
	}

	public int LoopCount;

	private int currentLoop;

	public LoopMode Loop = LoopMode.Forever;

	public override bool Resizable => false;

	public override void OnCreate()
	{
		Name = "Section End";
		Duration = 0f;
	}

	protected override void OnStart()
	{
	}

	protected override void OnInterrupt()
	{
		// Interrupting forgets the loops already counted.
		currentLoop = 0;
	}

	public bool ShouldLoop()
	{
		// With Manual and LoopCount 3, successive calls return true, true, then false and reset
		// the counter; a LoopCount of 0 or 1 returns false at once.
		if (Loop == LoopMode.Manual)
		{
			currentLoop++;
			if (currentLoop >= LoopCount)
			{
				currentLoop = 0;
				return false;
			}
		}
		return true;
	}

	public override void OpenEditor()
	{
	}
}
