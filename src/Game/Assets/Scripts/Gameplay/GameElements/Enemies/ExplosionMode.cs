/// <summary>
/// Explosion triggers: on impact, or as a mine.
/// </summary>
public enum ExplosionMode
{
    Impact,
    Mine
}
