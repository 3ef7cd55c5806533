/// <summary>
/// Five waypoint edit modes, Default being zero and End last.
/// </summary>
public enum WaypointEditMode
{
    Default,
    Placing,
    Inserting,
    Moving,
    End,
}
