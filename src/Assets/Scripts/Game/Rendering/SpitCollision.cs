/*
 * Paints spit decals onto tiles on 2D physics collisions. Only the first contact is used: the
 * contacted collider's position is mapped to the nearest gameplay or stairs tile, which must be
 * destructible or indestructible. The contact normal then picks a spit brush. Straight faces also
 * need the neighbouring cell on that side to be open, while diagonals only need the matching blood
 * tile system cell to be empty. Spit is painted into the same tile systems as blood, so a decal of
 * either kind on a cell blocks the other there.
 */
using Rotorz.Tile;
using UnityEngine;

public class SpitCollision : BaseComponent
{
    /// <summary>
    /// The Vector3 values are converted to Vector2, dropping z. Normals are matched with Vector2
    /// ==, which allows only a tiny tolerance.
    /// </summary>
    private static readonly Vector2 leftTop = new Vector3(-0.7071095f, 0.7071095f);
    private static readonly Vector2 LeftBottom = new Vector3(-0.7071095f, -0.7071095f);
    private static readonly Vector2 RightTop = new Vector3(0.7071095f, 0.7071095f);
    private static readonly Vector2 RightBottom = new Vector3(0.7071095f, -0.7071095f);

    /// <summary>
    /// A single-slot static buffer shared by all instances: GetContacts writes at most one contact
    /// into it and allocates nothing.
    /// </summary>
    private static readonly ContactPoint2D[] Contacts = new ContactPoint2D[1];

    public void OnCollisionEnter2D(Collision2D collision)
    {
        // Collisions are ignored while this component is disabled or while the collision itself is
        // disabled.
        if (!enabled || !collision.enabled)
            return;

        if (collision.GetContacts(Contacts) == 0)
            return;

        var contact = Contacts[0];

        if (!contact.enabled)
            return;
        if (contact.collider == null)
            return;

        TileData tileData;
        // The tile is chosen from the contacted collider's transform position, not from the
        // contact point.
        TileIndex target = GetTile(contact.collider.transform.position, out tileData);

        if (!CanReceiveSpit(tileData))
            return;

        if (contact.normal == Vector2.up)
        {
            TileData topTile;
            GetTile(new TileIndex(target.row - 1, target.column), out topTile);

            if (TilesDetection.BloodUpTileSystem.GetTileOrNull(target) == null && !CanReceiveSpit(topTile))
            {
                BrushManager.SpitTop.Paint(TilesDetection.BloodUpTileSystem, target, 255);
            }
        }
        else if (contact.normal == Vector2.down)
        {
            TileData bottomTile;
            GetTile(new TileIndex(target.row + 1, target.column), out bottomTile);

            if (TilesDetection.BloodDownTileSystem.GetTileOrNull(target) == null && !CanReceiveSpit(bottomTile))
            {
                BrushManager.SpitBottom.Paint(TilesDetection.BloodDownTileSystem, target, 255);
            }
        }
        else if (contact.normal == Vector2.left)
        {
            TileData leftTile;
            GetTile(new TileIndex(target.row, target.column - 1), out leftTile);

            if (TilesDetection.BloodLeftTileSystem.GetTileOrNull(target) == null && !CanReceiveSpit(leftTile))
            {
                BrushManager.SpitLeft.Paint(TilesDetection.BloodLeftTileSystem, target, 255);
            }
        }
        else if (contact.normal == Vector2.right)
        {
            TileData rightTile;
            GetTile(new TileIndex(target.row, target.column + 1), out rightTile);

            if (TilesDetection.BloodRightTileSystem.GetTileOrNull(target) == null && !CanReceiveSpit(rightTile))
            {
                BrushManager.SpitRight.Paint(TilesDetection.BloodRightTileSystem, target, 255);
            }
        }
        else if (contact.normal == leftTop)
        {
            // Unlike the straight faces, the diagonal cases paint without checking any
            // neighbouring cell.
            if (TilesDetection.BloodLeftTileSystem.GetTileOrNull(target) == null)
            {
                BrushManager.SpitSlopeLeftTop.Paint(TilesDetection.BloodLeftTileSystem, target, 255);
            }
        }
        else if (contact.normal == LeftBottom)
        {
            if (TilesDetection.BloodLeftTileSystem.GetTileOrNull(target) == null)
            {
                BrushManager.SpitSlopeLeftBottom.Paint(TilesDetection.BloodLeftTileSystem, target, 255);
            }
        }
        else if (contact.normal == RightTop)
        {
            if (TilesDetection.BloodRightTileSystem.GetTileOrNull(target) == null)
            {
                BrushManager.SpitSlopeRightTop.Paint(TilesDetection.BloodRightTileSystem, target, 255);
            }
        }
        else if (contact.normal == RightBottom)
        {
            if (TilesDetection.BloodRightTileSystem.GetTileOrNull(target) == null)
            {
                BrushManager.SpitSlopeRightBottom.Paint(TilesDetection.BloodRightTileSystem, target, 255);
            }
        }
    }

    private bool CanReceiveSpit(TileData tile)
    {
        // The same solid-tile rule that blood painting uses.
        return tile.GetUserFlag(Tile.UserFlag.Destructible) || tile.GetUserFlag(Tile.UserFlag.Indestructible);
    }

    private TileIndex GetTile(Vector3 position, out TileData tileData)
    {
        var target = TilesDetection.GameplayTileSystem.ClosestTileIndexFromWorld(position);
        return GetTile(target, out tileData);
    }

    private TileIndex GetTile(TileIndex index, out TileData tileData)
    {
        tileData = TilesDetection.GameplayTileSystem.GetTileOrNull(index) ?? TilesDetection.StairsTileSystem.GetTileOrNull(index);
        return index;
    }
}
