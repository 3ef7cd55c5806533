// Stand-in for Rotorz Tile System: ImmediatePreviewUtility, the transform brush previews are drawn with (nothing is drawn here).
using UnityEngine;

namespace Rotorz.Tile
{
    public static class ImmediatePreviewUtility
    {
        public static Matrix4x4 Matrix { get; set; }
    }
}
