/// <summary>
/// What a control zone does to a setting: switch it on, off, or invert it.
/// </summary>
public enum Control
{
    On,
    Off,
    Toggle
}
