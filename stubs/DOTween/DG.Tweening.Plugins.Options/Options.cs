// Stand-in for DOTween: per-value-type tween options.
namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions
    {
        public bool snapping;
    }

    public struct ColorOptions
    {
        public bool alphaOnly;
    }

    public struct VectorOptions
    {
        public AxisConstraint axisConstraint;
        public bool snapping;
    }

    /// <summary>
    /// DOTween's PathOptions also carries orientation, look-ahead and axis-lock settings, which
    /// this stub leaves out.
    /// </summary>
    public struct PathOptions
    {
        public PathMode mode;
        public bool isClosedPath;
    }
}
