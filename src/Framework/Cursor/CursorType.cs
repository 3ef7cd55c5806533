/// <summary>
/// Cursor kinds: default, plus paintbrush, color picker and selector for tiles and decor.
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
