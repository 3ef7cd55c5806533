// Stand-in for Rotorz Tile System: TileData, what a painted cell holds (brush, orientation, variation, flags, attached object).
using UnityEngine;

namespace Rotorz.Tile
{
    public class TileData
    {
        public Brush brush;
        public GameObject gameObject;
        public byte orientationMask;
        public byte variationIndex;
        public int tilesetIndex = -1;
        public int flags;

        public int PaintedRotation { get; set; }

        public bool Empty
        {
            get { return brush == null && tilesetIndex < 0 && gameObject == null; }
        }

        public bool HasGameObject
        {
            get { return gameObject != null; }
        }

        public bool GetUserFlag(int flag)
        {
            if (flag < 1 || flag > 16)
            {
                return false;
            }
            return (flags & (1 << (flag - 1))) != 0;
        }
    }
}
