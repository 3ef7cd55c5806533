// Stand-in for Rotorz Tile System: OrientedBrush, a brush whose variations depend on which neighbouring cells hold the same brush.
using System.Collections.Generic;
using UnityEngine;

namespace Rotorz.Tile
{
    public class OrientedBrush : Brush
    {
        public List<BrushOrientation> Orientations = new List<BrushOrientation>();

        private static readonly System.Random random = new System.Random();

        public BrushOrientation FindClosestOrientation(int mask)
        {
            BrushOrientation best = null;
            int bestScore = -1;
            foreach (BrushOrientation orientation in Orientations)
            {
                if (orientation == null)
                {
                    continue;
                }
                if (orientation.Mask == mask)
                {
                    return orientation;
                }
                int differing = (orientation.Mask ^ mask) & 0xFF;
                int score = 8;
                while (differing != 0)
                {
                    score -= differing & 1;
                    differing >>= 1;
                }
                if (score > bestScore)
                {
                    best = orientation;
                    bestScore = score;
                }
            }
            return best;
        }

        public override int CountTileVariations(byte orientationMask)
        {
            BrushOrientation orientation = FindClosestOrientation(orientationMask);
            return orientation == null ? 0 : orientation.VariationCount;
        }

        protected override void PrepareTile(TileData tile, int variation)
        {
            BrushOrientation orientation = FindClosestOrientation(tile.orientationMask);
            int count = orientation == null ? 0 : orientation.VariationCount;
            if (count == 0)
            {
                tile.variationIndex = 0;
            }
            else if (variation >= 0 && variation < count)
            {
                tile.variationIndex = (byte)variation;
            }
            else
            {
                tile.variationIndex = (byte)random.Next(count);
            }

            var nested = orientation == null ? null : orientation.GetVariation(tile.variationIndex) as TilesetBrush;
            tile.tilesetIndex = nested != null ? nested.tileIndex : -1;
        }

        protected override GameObject GetPrefab(TileData tile)
        {
            BrushOrientation orientation = FindClosestOrientation(tile.orientationMask);
            if (orientation == null)
            {
                return null;
            }
            Object variation = orientation.GetVariation(tile.variationIndex);
            var nested = variation as TilesetBrush;
            return nested != null ? nested.attachPrefab : variation as GameObject;
        }
    }
}
