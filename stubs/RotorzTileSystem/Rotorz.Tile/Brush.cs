// Stand-in for Rotorz Tile System: Brush, an asset that paints tiles into a tile system and attaches their game objects.
using UnityEngine;

namespace Rotorz.Tile
{
    public class Brush : ScriptableObject
    {
        public int userFlags;

        public TileData Paint(TileSystem system, TileIndex index)
        {
            return Paint(system, index, 0);
        }

        public virtual TileData Paint(TileSystem system, TileIndex index, int variation)
        {
            if (system == null || !system.InBounds(index))
            {
                return null;
            }

            var tile = new TileData { brush = this, flags = userFlags };
            tile.orientationMask = (byte)OrientationUtility.DetermineTileOrientation(system, index.row, index.column, this);
            PrepareTile(tile, variation);

            system.EraseTile(index);
            system.SetTile(index, tile);
            AttachObject(system, index, tile);
            system.RefreshSurroundingTiles(index);

            PaintingUtility.RaiseTilePainted(new TilePaintedEventArgs(tile));
            return tile;
        }

        public virtual int CountTileVariations(byte orientationMask)
        {
            return 1;
        }

        public virtual void OnDrawImmediatePreview(IBrushContext context, TileData previewTile, Material previewMaterial, Brush transformer)
        {
        }

        protected virtual void PrepareTile(TileData tile, int variation)
        {
            tile.variationIndex = 0;
        }

        protected virtual GameObject GetPrefab(TileData tile)
        {
            return null;
        }

        internal void Refresh(TileSystem system, TileIndex index, TileData tile)
        {
            byte mask = (byte)OrientationUtility.DetermineTileOrientation(system, index.row, index.column, this);
            if (mask == tile.orientationMask)
            {
                return;
            }

            GameObject oldPrefab = GetPrefab(tile);
            tile.orientationMask = mask;
            PrepareTile(tile, tile.variationIndex);
            if (GetPrefab(tile) == oldPrefab && (tile.gameObject != null || oldPrefab == null))
            {
                return;
            }

            if (tile.gameObject != null)
            {
                DefaultRuntimeObjectFactory.Current.DestroyObject(tile.gameObject, new ObjectFactoryContext { Tile = tile });
                tile.gameObject = null;
            }
            AttachObject(system, index, tile);
            PaintingUtility.RaiseTilePainted(new TilePaintedEventArgs(tile));
        }

        private void AttachObject(TileSystem system, TileIndex index, TileData tile)
        {
            GameObject prefab = GetPrefab(tile);
            if (prefab == null)
            {
                return;
            }

            GameObject go = DefaultRuntimeObjectFactory.Current.InstantiatePrefab(prefab, new ObjectFactoryContext { Tile = tile });
            if (go == null)
            {
                return;
            }

            Transform t = go.transform;
            t.SetParent(system.transform, false);
            t.localPosition = system.LocalPositionFromTileIndex(index, true) + prefab.transform.localPosition;
            t.localRotation = prefab.transform.localRotation;
            t.localScale = prefab.transform.localScale;
            tile.gameObject = go;
        }
    }
}
