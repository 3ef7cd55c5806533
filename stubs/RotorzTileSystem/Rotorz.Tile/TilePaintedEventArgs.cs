// Stand-in for Rotorz Tile System: TilePaintedEventArgs, sent by PaintingUtility.TilePainted after a brush painted a tile.
namespace Rotorz.Tile
{
    public class TilePaintedEventArgs
    {
        public TilePaintedEventArgs(TileData tileData)
        {
            TileData = tileData;
        }

        public TileData TileData { get; private set; }
    }
}
