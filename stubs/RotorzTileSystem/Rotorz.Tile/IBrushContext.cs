// Stand-in for Rotorz Tile System: IBrushContext, where a brush is about to paint (used for previews).
namespace Rotorz.Tile
{
    public interface IBrushContext
    {
    }
}
