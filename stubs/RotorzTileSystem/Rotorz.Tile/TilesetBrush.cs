// Stand-in for Rotorz Tile System: TilesetBrush, a brush that paints one tile of a tileset atlas (optionally with an attached prefab).
using UnityEngine;

namespace Rotorz.Tile
{
    public class TilesetBrush : Brush
    {
        public Tileset Tileset;
        public int tileIndex;
        public GameObject attachPrefab;

        protected override void PrepareTile(TileData tile, int variation)
        {
            tile.variationIndex = 0;
            tile.tilesetIndex = tileIndex;
        }

        protected override GameObject GetPrefab(TileData tile)
        {
            return attachPrefab;
        }
    }
}
