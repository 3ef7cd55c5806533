// Stand-in for Rotorz Tile System: PaintingArgs, how PaintingUtility paints with a brush.
namespace Rotorz.Tile
{
    public class PaintingArgs
    {
        public Brush brush;
        public int variation;
        public int fillRatePercentage = 100;
        public bool paintAroundExistingTiles;
    }
}
