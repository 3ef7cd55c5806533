/*
 * Paints blood decals onto tiles when the attached particle system's particles collide with an
 * object. The object's position is mapped to the nearest gameplay tile, falling back to the stairs
 * tile system, and only destructible or indestructible tiles take blood. The normal of the first
 * collision event selects one of four faces or four diagonals. A brush is painted into the
 * matching blood tile system when that cell has no decal there yet and the neighbouring cells on
 * the hit side are not solid. Each painted decal is counted in the achievement stats.
 */
using System.Collections.Generic;
using UnityEngine;
using Rotorz.Tile;

[RequireComponent(typeof(ParticleSystem))]
public class BloodParticleCollision : BaseComponent
{
    /// <summary>
    /// A static list shared by all instances and refilled on each collision, so no list is
    /// allocated per event.
    /// </summary>
    private static readonly List<ParticleCollisionEvent> CollisionEvents = new List<ParticleCollisionEvent>();

    [SerializeField]
    private ParticleSystem particleSystem;

    /// <summary>
    /// These are unit 45-degree diagonals. Normals are compared with Vector3 ==, which allows only
    /// a tiny tolerance, so a normal that is not essentially one of the eight listed directions
    /// paints nothing.
    /// </summary>
    private static readonly Vector3 LeftTop = new Vector3(-0.7071095f, 0.7071095f);
    private static readonly Vector3 LeftBottom = new Vector3(-0.7071095f, -0.7071095f);
    private static readonly Vector3 RightTop = new Vector3(0.7071095f, 0.7071095f);
    private static readonly Vector3 RightBottom = new Vector3(0.7071095f, -0.7071095f);

    private void OnParticleCollision(GameObject other)
    {
        TileData tileData;
        TileIndex target = GetTile(other.transform.position, out tileData);

        if (!CanReceiveBlood(tileData))
            return;

        particleSystem.GetCollisionEvents(other, CollisionEvents);
        // Only the first collision event for this object is used.
        var col = CollisionEvents[0];

        // An up normal means the top face was hit, and the cell checked above is row - 1. The
        // decal is painted only when that cell is not solid, which means the face is exposed.
        if (col.normal == Vector3.up)
        {
            TileData topTile;
            GetTile(new TileIndex(target.row - 1, target.column), out topTile);

            if (TilesDetection.BloodUpTileSystem.GetTileOrNull(target) == null && !CanReceiveBlood(topTile))
            {
                // The empty-cell check above stops decals stacking on a cell; 255 is passed to
                // Paint for every decal in this method.
                BrushManager.BloodTop.Paint(TilesDetection.BloodUpTileSystem, target, 255);
                AchievementStats.AddPaintedBlood();
            }
        }
        else if (col.normal == Vector3.down)
        {
            TileData bottomTile;
            GetTile(new TileIndex(target.row + 1, target.column), out bottomTile);

            if (TilesDetection.BloodDownTileSystem.GetTileOrNull(target) == null && !CanReceiveBlood(bottomTile))
            {
                BrushManager.BloodBottom.Paint(TilesDetection.BloodDownTileSystem, target, 255);
                AchievementStats.AddPaintedBlood();
            }
        }
        else if (col.normal == Vector3.left)
        {
            TileData leftTile;
            GetTile(new TileIndex(target.row, target.column - 1), out leftTile);

            if (TilesDetection.BloodLeftTileSystem.GetTileOrNull(target) == null && !CanReceiveBlood(leftTile))
            {
                BrushManager.BloodLeft.Paint(TilesDetection.BloodLeftTileSystem, target, 255);
                AchievementStats.AddPaintedBlood();
            }
        }
        else if (col.normal == Vector3.right)
        {
            TileData rightTile;
            GetTile(new TileIndex(target.row, target.column + 1), out rightTile);

            if (TilesDetection.BloodRightTileSystem.GetTileOrNull(target) == null && !CanReceiveBlood(rightTile))
            {
                BrushManager.BloodRight.Paint(TilesDetection.BloodRightTileSystem, target, 255);
                AchievementStats.AddPaintedBlood();
            }
        }
        else if (col.normal == LeftTop)
        {
            TileData topTile;
            GetTile(new TileIndex(target.row - 1, target.column), out topTile);

            TileData leftTile;
            GetTile(new TileIndex(target.row, target.column - 1), out leftTile);

            // Diagonal left decals share the left blood system with the left face, so either one
            // blocks the other on a cell. Both the vertical and the horizontal neighbour must be
            // open.
            if (TilesDetection.BloodLeftTileSystem.GetTileOrNull(target) == null && !CanReceiveBlood(topTile) && !CanReceiveBlood(leftTile))
            {
                BrushManager.BloodSlopeLeftTop.Paint(TilesDetection.BloodLeftTileSystem, target, 255);
                AchievementStats.AddPaintedBlood();
            }
        }
        else if (col.normal == LeftBottom)
        {
            TileData bottomTile;
            GetTile(new TileIndex(target.row + 1, target.column), out bottomTile);

            TileData leftTile;
            GetTile(new TileIndex(target.row, target.column - 1), out leftTile);

            if (TilesDetection.BloodLeftTileSystem.GetTileOrNull(target) == null && !CanReceiveBlood(bottomTile) && !CanReceiveBlood(leftTile))
            {
                BrushManager.BloodSlopeLeftBottom.Paint(TilesDetection.BloodLeftTileSystem, target, 255);
                AchievementStats.AddPaintedBlood();
            }
        }
        else if (col.normal == RightTop)
        {
            TileData topTile;
            GetTile(new TileIndex(target.row - 1, target.column), out topTile);

            TileData rightTile;
            GetTile(new TileIndex(target.row, target.column + 1), out rightTile);

            if (TilesDetection.BloodRightTileSystem.GetTileOrNull(target) == null && !CanReceiveBlood(topTile) && !CanReceiveBlood(rightTile))
            {
                BrushManager.BloodSlopeRightTop.Paint(TilesDetection.BloodRightTileSystem, target, 255);
                AchievementStats.AddPaintedBlood();
            }
        }
        else if (col.normal == RightBottom)
        {
            TileData bottomTile;
            GetTile(new TileIndex(target.row + 1, target.column), out bottomTile);

            TileData rightTile;
            GetTile(new TileIndex(target.row, target.column + 1), out rightTile);

            if (TilesDetection.BloodRightTileSystem.GetTileOrNull(target) == null && !CanReceiveBlood(bottomTile) && !CanReceiveBlood(rightTile))
            {
                BrushManager.BloodSlopeRightBottom.Paint(TilesDetection.BloodRightTileSystem, target, 255);
                AchievementStats.AddPaintedBlood();
            }
        }
    }

    private bool CanReceiveBlood(TileData tile)
    {
        // The same test decides whether the hit tile is solid and whether a neighbour covers the
        // face.
        return tile.GetUserFlag(Tile.UserFlag.Destructible) || tile.GetUserFlag(Tile.UserFlag.Indestructible);
    }

    private TileIndex GetTile(Vector3 position, out TileData tileData)
    {
        // Maps the world position to the nearest gameplay tile index.
        var target = TilesDetection.GameplayTileSystem.ClosestTileIndexFromWorld(position);
        return GetTile(target, out tileData);
    }

    private TileIndex GetTile(TileIndex index, out TileData tileData)
    {
        // Looks in the gameplay tiles first and then in the stairs tiles at the same index.
        tileData = TilesDetection.GameplayTileSystem.GetTileOrNull(index) ?? TilesDetection.StairsTileSystem.GetTileOrNull(index);
        return index;
    }
}
