/// <summary>
/// Two looping modes numbered from 0, so Yoyo is the default.
/// </summary>
public enum LoopMode
{
    Yoyo,
    Loop
}
