/// <summary>
/// Level outcomes: none, won, completed or lost.
/// </summary>
public enum EndLevelState
{
    None,
    Won,
    Completed,
    Lost,
}
