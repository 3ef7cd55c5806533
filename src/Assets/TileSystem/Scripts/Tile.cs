/*
 * Groups a tile's data, its owning tile system and its index, together with the user flag values
 * and a straight-line distance between two tile indices.
 */
using Rotorz.Tile;
using UnityEngine;

public struct Tile
{
    public enum UserFlag
    {
        Destructible = 1,
        AddTileEraser = 2,
        Indestructible = 3,
        NoPath = 4
    }

    #region Properties

    public TileData Data { get; set; }
    public TileSystem System { get; set; }
    public TileIndex Index { get; set; }

    #endregion

    /// <summary>
    /// Euclidean distance in grid cells, for example from (row 0, column 0) to (row 3, column 4)
    /// gives 5.
    /// </summary>
    public static float Distance(TileIndex t1, TileIndex t2)
    {
        float dy = t1.row - t2.row;
        float dx = t1.column - t2.column;
        return Mathf.Sqrt(dy * dy + dx * dx);
    }
}
