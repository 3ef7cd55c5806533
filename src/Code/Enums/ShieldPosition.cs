/// <summary>
/// Two sides; Left is 0 and is therefore the default.
/// </summary>
public enum ShieldPosition
{
	Left,
	Right,
}
