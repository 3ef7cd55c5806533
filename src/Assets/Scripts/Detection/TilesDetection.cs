/*
 * Base for detectors that also gather tiles: it holds the shared static tile systems and converts
 * world positions to gameplay tile indices. Its reset data clears the instance's Tiles list on
 * reset. All the static lookups use GameplayTileSystem, which must be assigned before they are
 * called.
 */
using C5;
using Rotorz.Tile;
using UnityEngine;

[DisallowMultipleComponent]
public abstract class TilesDetection : TriggerDetection, IDetectTiles
{
    public static TileSystem GameplayTileSystem;
    public static TileSystem StairsTileSystem;
    public static TileSystem BloodUpTileSystem;
    public static TileSystem BloodDownTileSystem;
    public static TileSystem BloodLeftTileSystem;
    public static TileSystem BloodRightTileSystem;
    /// <summary>
    /// Per-instance result list that subclasses refill in GetTiles.
    /// </summary>
    protected readonly HashedArrayList<Tile> Tiles = new HashedArrayList<Tile>();
    
    public static TileData GetTile(Vector3 position)
    {
        // Lookups are offset half a unit upward before resolving the nearest tile.
        position.y += 0.5f;
        return GameplayTileSystem.GetTileOrNull(GameplayTileSystem.ClosestTileIndexFromWorld(position));
    }

    public static bool IsInBounds(Vector3 position)
    {
        position.y += 0.5f;
        return GameplayTileSystem.InBounds(GetTileIndex(position));
    }

    public static TileIndex GetTileIndex(Vector3 position)
    {
        // Casts along the reversed plane normal from a start point moved 100 units back, so
        // positions less than 100 units past the plane still project onto it.
        var ray = new Ray(position,
            Vector3.Scale(GameplayTileSystem.Plane.normal, -Vector3.one));
        ray.origin = ray.GetPoint(-100f);

        // A miss returns TileIndex.zero, the same value as the tile at row 0, column 0.
        if (!GameplayTileSystem.Plane.Raycast(ray, out var dist))
            return TileIndex.zero;

        var point = GameplayTileSystem.transform.worldToLocalMatrix.MultiplyPoint3x4(ray.GetPoint(dist));
        // Rows count downward from the system's local origin, and the cast truncates toward zero:
        // with unit cells, a local point (2.7, -1.2) gives row 1, column 2.
        return new TileIndex(
            (int)(-point.y / GameplayTileSystem.CellSize.y),
            (int)(point.x / GameplayTileSystem.CellSize.x)
        );
    }

    private void OnDespawned()
    {
        Reset<ResetTilesDetection, TilesDetection>(this);
    }

    public override BaseComponent.IResetComponent<BaseComponent> Save()
    {
        var resetData = new ResetTilesDetection();
        resetData.Save(this);
        return resetData;
    }

    protected class ResetTilesDetection : ResetTriggerDetection, BaseComponent.IResetComponent<TilesDetection>
    {
        public void Save(TilesDetection component)
        {
            base.Save(component);
        }

        public void Reset(TilesDetection component)
        {
            base.Reset(component);
            // Without this, tiles gathered before despawn would still be listed on the next use.
            component.Tiles.Clear();
        }
    }
}
