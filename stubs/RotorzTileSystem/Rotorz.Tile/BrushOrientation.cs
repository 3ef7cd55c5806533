// Stand-in for Rotorz Tile System: BrushOrientation, the variations an oriented brush paints for one neighbour mask.
using System;
using UnityEngine;

namespace Rotorz.Tile
{
    [Serializable]
    public class BrushOrientation
    {
        public int Mask;
        public UnityEngine.Object[] Variations = new UnityEngine.Object[0];

        public int VariationCount
        {
            get { return Variations == null ? 0 : Variations.Length; }
        }

        public UnityEngine.Object GetVariation(int index)
        {
            if (Variations == null || index < 0 || index >= Variations.Length)
            {
                return null;
            }
            return Variations[index];
        }
    }
}
