/*
 * Lets an element span several cells. The TileExtent on the cell holding the object fills every
 * other cell of the footprint with ExtentBrush tiles, and each of those tiles' TileExtent points
 * back to that cell. When a TileExtent is destroyed, it erases the parent and its recorded
 * children, but only those still holding the same objects. RemoveChildrenExtents detaches the
 * children without touching the parent.
 */
using System.Collections.Generic;

using UnityEngine;

public class TileExtent : BaseComponent
{
    public Vector2 Size = Vector2.one;
    public Vector2 Pivot = Vector2.zero;
    /// <summary>
    /// Keys are compared with TileIndex.EqualityComparer. Only the parent's extent fills this map;
    /// children leave it empty.
    /// </summary>
    public Dictionary<Rotorz.Tile.TileIndex, GameObject> Children = new Dictionary<Rotorz.Tile.TileIndex, GameObject>(Rotorz.Tile.TileIndex.EqualityComparer);
    public Rotorz.Tile.TileSystem Tiles;
    public Rotorz.Tile.TileIndex ParentIndex;
    public GameObject ParentObject;
    
    /// <summary>
    /// Cleared on children by RemoveChildrenExtents, so erasing them there does not erase the
    /// parent.
    /// </summary>
    private bool destroyParent = true;

    private void OnDestroy()
    {
        if (ApplicationClosing)
        {
            return;
        }

        if (Tiles != null && destroyParent)
        {
            var parentTile = Tiles.GetTileOrNull(ParentIndex);
            // The object check means a tile painted over the parent cell later is not erased. The
            // parent's own extent has no ParentObject set by SetBrushObjectData, so it skips this
            // step.
            if (ParentObject != null && parentTile != null && parentTile.gameObject == ParentObject)
            {
                Tiles.EraseTile(ParentIndex);
                Tiles.RefreshSurroundingTiles(ParentIndex);
            }

            foreach (var pair in Children)
            {
                var index = pair.Key;
                var tile = Tiles.GetTileOrNull(index);
                // Likewise, a child cell is erased only while it still holds the recorded object.
                if (tile != null && tile.gameObject != null && pair.Value != null && tile.gameObject == pair.Value)
                {
                    Tiles.EraseTile(index);
                    Tiles.RefreshSurroundingTiles(index);
                }
            }
            
        }
    }
 
    public void PaintChildrenExtents()
    {
        // Same footprint rule as SetBrushObjectData, then clamped into the grid, so a pivot
        // reaching row -1 starts at row 0.
        var startIndex = new Rotorz.Tile.TileIndex(ParentIndex.row - (int)Pivot.y, ParentIndex.column - (int)Pivot.x);
        var endIndex = new Rotorz.Tile.TileIndex(ParentIndex.row + (int)Size.y - (int)Pivot.y - 1, ParentIndex.column + (int)Size.x - (int)Pivot.x - 1);

        Tiles.ClampIndex(ref startIndex);
        Tiles.ClampIndex(ref endIndex);

        Tiles.BeginBulkEdit();

        for (var rowIdx = startIndex.row; rowIdx <= endIndex.row; rowIdx++)
        {
            for (var colIdx = startIndex.column; colIdx <= endIndex.column; colIdx++)
            {
                var index = new Rotorz.Tile.TileIndex(rowIdx, colIdx);
                // Every other in-bounds cell is cleared and repainted with the extent brush.
                if (ParentIndex != index && Tiles.InBounds(index))
                {
                    Tiles.EraseTile(index);
                
                    LevelElement.ExtentBrush.Paint(Tiles, index);
                    Tiles.RefreshSurroundingTiles(rowIdx, colIdx);
                }
            }
        }

        Tiles.EndBulkEdit();

        // A second pass after the bulk edit reads back the painted tiles. It expects each of their
        // objects to carry a TileExtent, and links it to this parent.
        for (var rowIdx = startIndex.row; rowIdx <= endIndex.row; rowIdx++)
        {
            for (var colIdx = startIndex.column; colIdx <= endIndex.column; colIdx++)
            {
                var index = new Rotorz.Tile.TileIndex(rowIdx, colIdx);
                if (Tiles.InBounds(index))
                {
                    var tile = Tiles.GetTileOrNull(index);
                    if (ParentIndex != index && tile.HasGameObject)
                    {
                        var tileExtent = tile.gameObject.GetComponent<TileExtent>();
                        tileExtent.ParentIndex = ParentIndex;
                        tileExtent.ParentObject = gameObject;
                        tileExtent.Tiles = Tiles;
                        // Add throws on a repeated index, so painting again requires
                        // RemoveChildrenExtents first.
                        Children.Add(index, tile.gameObject);
                    }
                }
            }
        }

    }

    public void RemoveChildrenExtents()
    {
        foreach (var pair in Children)
        {
            // Disarms the child before erasing it, so its OnDestroy leaves the parent alone.
            pair.Value.gameObject.GetComponent<TileExtent>().destroyParent = false;

            if (Tiles.InBounds(pair.Key))
            {
                Tiles.EraseTile(pair.Key);
            }
        }
        Children.Clear();
    }

}
