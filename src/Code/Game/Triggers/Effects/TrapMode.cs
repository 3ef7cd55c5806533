/// <summary>
/// Trap harm modes: instant kill, or damage over time.
/// </summary>
public enum TrapMode
{
    Kill,
    DamageOverTime
}
