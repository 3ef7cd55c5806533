/// <summary>
/// Trap render modes: none, tiled, sliced, or sliced and tiled.
/// </summary>
public enum TrapRenderMode
{
    None,
    Tiled,
    Sliced,
    SlicedAndTiled
}
