/// <summary>
/// Has no named values, so a Voice is only a cast integer.
/// </summary>
public enum Voice
{
}
