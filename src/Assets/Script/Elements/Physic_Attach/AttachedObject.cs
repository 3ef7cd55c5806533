/// <summary>
/// Has no named values, so an AttachedObject is only a cast integer.
/// </summary>
public enum AttachedObject
{
}
