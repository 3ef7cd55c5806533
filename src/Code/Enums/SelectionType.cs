/// <summary>
/// Four selection kinds numbered from 0, so Zombie is the default.
/// </summary>
public enum SelectionType
{
    Zombie,
    Human,
    Target,
    Exit
}
