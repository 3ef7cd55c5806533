/// <summary>
/// Has no named values, so a WallType is only a cast integer.
/// </summary>
public enum WallType
{
}
