/// <summary>
/// Four directions numbered from 0, so Left is the default.
/// </summary>
public enum Orientation
{
 	Left,
	Right,
    Up,
    Down
}
