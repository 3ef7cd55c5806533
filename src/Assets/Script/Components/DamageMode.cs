/// <summary>
/// Has a single value, Default, which is also the zero value.
/// </summary>
public enum DamageMode
{
    Default
}
