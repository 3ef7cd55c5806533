// Stand-in for Rotorz Tile System: TileSystemUtility, queries over a tile system's painted cells.
namespace Rotorz.Tile
{
    public static class TileSystemUtility
    {
        public static bool FindTileBounds(TileSystem system, out TileIndex min, out TileIndex max)
        {
            min = new TileIndex(int.MaxValue, int.MaxValue);
            max = new TileIndex(int.MinValue, int.MinValue);
            bool found = false;
            for (int row = 0; row < system.RowCount; row++)
            {
                for (int column = 0; column < system.ColumnCount; column++)
                {
                    TileData tile = system.GetTileOrNull(row, column);
                    if (tile == null || tile.Empty)
                    {
                        continue;
                    }
                    found = true;
                    if (row < min.row) min.row = row;
                    if (column < min.column) min.column = column;
                    if (row > max.row) max.row = row;
                    if (column > max.column) max.column = column;
                }
            }
            if (!found)
            {
                min = TileIndex.zero;
                max = TileIndex.zero;
            }
            return found;
        }
    }
}
