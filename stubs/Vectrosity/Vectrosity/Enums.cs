// Stand-in for Vectrosity: how line segments are joined and laid out.
namespace Vectrosity
{
    public enum Joins
    {
        Fill,
        Weld,
        None
    }

    public enum LineType
    {
        Continuous,
        Discrete,
        Points
    }
}
