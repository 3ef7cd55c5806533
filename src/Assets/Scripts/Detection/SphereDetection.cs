/*
 * Circle-based detector: overlap tests at Origin with Radius collect colliders, which go through
 * FilterColliders and then origin-based obstacle filtering into Detected. Its tile query scans the
 * square of gameplay tiles around a point and keeps the non-empty tiles whose world positions lie
 * within the radius. On despawn, saved reset data restores the component through the inherited
 * reset path, which also clears the gathered tiles.
 */
using UnityEngine;
using C5;
using Rotorz.Tile;

public class SphereDetection : TilesDetection, INoAllocDetection
{
    public float Radius = 1;

    /// <summary>
    /// Any overlap on the trigger's layers counts, before any tag or obstacle filtering.
    /// </summary>
    public bool IsDetecting()
    {
        return (Trigger.IgnoreLayers
                   ? Physics2D.OverlapCircleNonAlloc(Origin.position, Radius, ColliderCheck)
                   : Physics2D.OverlapCircleNonAlloc(Origin.position, Radius, ColliderCheck, Trigger.Layers)) >= 1;
    }

    public override HashedArrayList<GameObject> FindGameObjects()
    {
        var detectedNumber = Trigger.IgnoreLayers
            ? Physics2D.OverlapCircleNonAlloc(Origin.position, Radius, Colliders)
            : Physics2D.OverlapCircleNonAlloc(Origin.position, Radius, Colliders, Trigger.Layers);

        FilterColliders(detectedNumber);
        FilterObstacles(detectedNumber, Colliders, null, false, Vector3.zero);

        return Detected;
    }

    public override HashedArrayList<Tile> GetTiles()
    {
        Tiles.Clear();
        // Centered on the transform's position, not on Origin as the physics queries are.
        GetTiles(transform.position, Radius, Tiles);
        return Tiles;
    }

    /// <summary>
    /// Appends to tiles without clearing it; with no GameplayTileSystem it only logs a warning and
    /// leaves tiles untouched.
    /// </summary>
    public static void GetTiles(Vector3 center, float radius, System.Collections.Generic.ICollection<Tile> tiles)
    {
        if (GameplayTileSystem != null)
        {
            // Moves the center onto the tile system's depth so the corner lookups and the distance
            // test are not thrown off by z offsets.
            center.z = GameplayTileSystem.transform.position.z;
            // The top-left corner gives the lowest row and column and the bottom-right corner the
            // highest, since rows grow downward. The clamping below keeps both inside the grid, so
            // a circle partly off the map scans only its on-map part.
            var start = GameplayTileSystem.ClosestTileIndexFromWorld(
                new Vector3(center.x - radius, center.y + radius, center.z));
            var end = GameplayTileSystem.ClosestTileIndexFromWorld(
                new Vector3(center.x + radius, center.y - radius, center.z));

            start.row = Mathf.Clamp(start.row, 0, GameplayTileSystem.RowCount - 1);
            start.column = Mathf.Clamp(start.column, 0, GameplayTileSystem.ColumnCount - 1);

            end.row = Mathf.Clamp(end.row, 0, GameplayTileSystem.RowCount - 1);
            end.column = Mathf.Clamp(end.column, 0, GameplayTileSystem.ColumnCount - 1);

            for (var i = start.row; i <= end.row; ++i)
            {
                for (var j = start.column; j <= end.column; ++j)
                {
                    var tileIndex = new TileIndex(i, j);
                    var tileData = GameplayTileSystem.GetTileOrNull(i, j);
                    var location = GameplayTileSystem.WorldPositionFromTileIndex(tileIndex, true);
                    // The square is only a candidate set: a tile is kept only when its world
                    // position lies within radius of the center, which trims the corners of the
                    // square.
                    if (tileData != null && !tileData.Empty && Vector3.Distance(location, center) <= radius)
                    {
                        var t = new Tile()
                        {
                            System = GameplayTileSystem,
                            Data = tileData,
                            Index = tileIndex
                        };
                        tiles.Add(t);
                    }
                }
            }
        }
        else
            Debug.LogWarning("No TileSystem!");
    }

    private void OnDespawned()
    {
        Reset<ResetSphereDetection, SphereDetection>(this);
    }

    public override BaseComponent.IResetComponent<BaseComponent> Save()
    {
        var resetData = new ResetSphereDetection();
        resetData.Save(this);
        return resetData;
    }

    private class ResetSphereDetection : ResetTilesDetection, BaseComponent.IResetComponent<SphereDetection>
    {
        public void Save(SphereDetection component)
        {
            base.Save(component);
        }

        public void Reset(SphereDetection component)
        {
            base.Reset(component);
        }
    }
}
