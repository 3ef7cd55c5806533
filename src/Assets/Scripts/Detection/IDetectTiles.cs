/// <summary>
/// Marks a detection that detects the tiles of the level's tile systems.
/// </summary>
public interface IDetectTiles
{
}
