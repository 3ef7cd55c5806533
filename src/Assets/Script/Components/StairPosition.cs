/// <summary>
/// Two stair ends: Bottom, the zero value, and Top.
/// </summary>
public enum StairPosition
{
    Bottom,
    Top
}
