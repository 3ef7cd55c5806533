/// <summary>
/// The cursors of <see cref="CursorsAsset"/>.
/// </summary>
public enum CursorType
{
    Default,
    TilePaintbrush,
    TileColorPicker,
    TileSelector,
    DecorPaintbrush,
    DecorColorPicker,
    DecorSelector
}
