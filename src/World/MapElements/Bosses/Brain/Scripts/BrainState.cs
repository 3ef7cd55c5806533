/// <summary>
/// Four brain states, from Inactive through Idle and Attacking to Dead.
/// </summary>
public enum BrainState
{
    Inactive,
    Idle,
    Attacking,
    Dead
}
