/// <summary>
/// Starting mutation choice: None, Climber or Tank.
/// </summary>
public enum StartMutation
{
    None,
    Climber,
    Tank
}
