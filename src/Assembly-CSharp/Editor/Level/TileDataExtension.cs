/*
 * Helpers for painted tiles. GetGameObject finds a tile's scene object by brush type: the tile's
 * own object for oriented brushes, its first child for tileset brushes, otherwise null.
 * GetUserFlag reads flags by enum, treating null tiles as unset.
 */
using Rotorz.Tile;
using UnityEngine;

public static class TileDataExtension
{
    public static GameObject GetGameObject(this TileData tile)
    {
        if (tile.HasGameObject)
        {
            if (tile.brush is OrientedBrush)
            {
                return tile.gameObject;
            }
            if (tile.brush is TilesetBrush)
            {
                return tile.gameObject.GetFirstChild();
            }
        }

        return null;
    }

    public static bool GetUserFlag(this TileData tile, Tile.UserFlag flag)
    {
        return tile != null && tile.GetUserFlag((int) flag);
    }
}
