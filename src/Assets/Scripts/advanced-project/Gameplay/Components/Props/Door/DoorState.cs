/// <summary>
/// Four door states: closed, open and the two transitions between them.
/// </summary>
public enum DoorState
{
    Close,
    Opening,
    Open,
    Closing
}
