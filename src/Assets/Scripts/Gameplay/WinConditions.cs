/// <summary>
/// Whether any one or both win conditions must be completed.
/// </summary>
public enum WinConditions
{
    AnyCompleted,
    BothCompleted,
}
