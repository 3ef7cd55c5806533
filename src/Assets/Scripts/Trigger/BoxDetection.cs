/*
 * Detects colliders and tiles inside an axis-aligned box that is recomputed from Origin plus
 * Offset before each query. IsDetecting only checks whether any collider overlaps. FindGameObjects
 * fills the inherited Colliders buffer and filters it into Detected. GetTiles collects the
 * non-empty gameplay tiles the box covers. Saving and resetting for despawn go through the nested
 * ResetBoxDetection.
 */
using System;
using C5;
using Rotorz.Tile;
using UnityEngine;

/// <summary>
/// This component detects targets inside of the specified box size.
/// </summary>
public sealed class BoxDetection : TilesDetection, INoAllocDetection
{
    public Vector2 Size = Vector2.one;

    public Vector3 Offset;

    /// <summary>
    /// Places the physics overlap box over the detector.
    /// </summary>
    [NonSerialized]
    private Bounds bounds;

    /// <summary>
    /// The box follows Origin, so every query first calls this. The 2D Size becomes the x and y
    /// extent with zero depth.
    /// </summary>
    private void UpdateBounds()
    {
        bounds.center = Origin.position + Offset;
        bounds.size = Size;
    }

    public bool IsDetecting()
    {
        UpdateBounds();

        // execute tile detection
        var tilesDetected = Trigger.IgnoreLayers
            ? Physics2D.OverlapAreaNonAlloc(bounds.min, bounds.max, ColliderCheck)
            : Physics2D.OverlapAreaNonAlloc(bounds.min, bounds.max, ColliderCheck, Trigger.Layers);
        // Only the overlap count matters here, so the ColliderCheck buffer is never read
        // afterwards.
        return tilesDetected >= 1;
    }

    public override HashedArrayList<GameObject> FindGameObjects()
    {
        UpdateBounds();

        // execute tile detection
        var tilesDetected = Trigger.IgnoreLayers
            ? Physics2D.OverlapAreaNonAlloc(bounds.min, bounds.max, Colliders)
            : Physics2D.OverlapAreaNonAlloc(bounds.min, bounds.max, Colliders, Trigger.Layers);

        // Filtering needs the hit count because entries beyond it in the reused buffer hold stale
        // results.
        FilterColliders(tilesDetected);

        FilterObstacles(tilesDetected, Colliders, Hits, false, Vector3.zero);

        // return filtered results
        return Detected;
    }

    public override HashedArrayList<Tile> GetTiles()
    {
        UpdateBounds();

        // Clearing first is needed because the static overload only appends.
        Tiles.Clear();
        GetTiles(bounds, Tiles);

        return Tiles;
    }

    public static void GetTiles(Bounds bounds, System.Collections.Generic.ICollection<Tile> currentCollecion)
    {
        if (GameplayTileSystem != null)
        {
            // Both box corners are turned into tile indexes and clamped into the tile system, so a
            // box that extends past the map only covers tiles that exist.
            TileIndex fromIndex = GameplayTileSystem.ClosestTileIndexFromWorld(bounds.min);
            TileIndex toIndex = GameplayTileSystem.ClosestTileIndexFromWorld(bounds.max);

            GameplayTileSystem.ClampIndex(ref fromIndex);
            GameplayTileSystem.ClampIndex(ref toIndex);

            // Rows run from the max corner's row up to the min corner's row, so higher world
            // points map to lower row numbers. With the min corner at row 7, column 2 and the max
            // corner at row 5, column 4, rows 5 to 7 and columns 2 to 4 are scanned, up to nine
            // tiles.
            for (var r = toIndex.row; r <= fromIndex.row; r++)
                for (var c = fromIndex.column; c <= toIndex.column; c++)
                {
                    var foundData = GameplayTileSystem.GetTileOrNull(r, c);
                    // Missing or empty tiles are skipped, so the collection gets only tiles that
                    // hold data.
                    if (foundData == null || foundData.Empty)
                        continue;
                    var result = new Tile
                    {
                        Data = foundData,
                        System = GameplayTileSystem,
                        Index = new TileIndex(r, c)
                    };
                    currentCollecion.Add(result);
                }
        }
        else
        {
            Debug.LogWarning("BoxDetection : null GameplayTileSystem!");   
        }
    }

    private void OnDespawned()
    {
        // Restores the state captured by Save when the object is despawned.
        Reset<ResetBoxDetection, BoxDetection>(this);
    }

    public override BaseComponent.IResetComponent<BaseComponent> Save()
    {
        var output = new ResetBoxDetection();
        output.Save(this);
        return output;
    }

    /// <summary>
    /// This type only passes work to the base reset, so Size and Offset are not saved or restored
    /// separately here.
    /// </summary>
    private class ResetBoxDetection : ResetTilesDetection, IResetComponent<BoxDetection>
    {
        public new void Save(BoxDetection component)
        {
            base.Save(component);
        }

        public void Reset(BoxDetection component)
        {
            base.Reset(component);
        }
    }
}
