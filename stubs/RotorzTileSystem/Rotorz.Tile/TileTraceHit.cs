// Stand-in for Rotorz Tile System: TileTraceHit, the cell where a tile trace stopped.
namespace Rotorz.Tile
{
    public struct TileTraceHit
    {
        public int row;
        public int column;
        public TileData tile;
    }
}
