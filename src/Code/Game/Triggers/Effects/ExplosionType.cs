/// <summary>
/// Explosion kinds: single, frags, fragmentation or continuous.
/// </summary>
public enum ExplosionType
{
    Single,
    Frags,
    Fragmentation,
    Continuous
}
