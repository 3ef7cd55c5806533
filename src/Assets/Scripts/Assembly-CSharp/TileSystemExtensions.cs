/*
 * Clamps a tile index in place to the grid: row 12 in a 10-row system becomes 9.
 */
using Rotorz.Tile;
using UnityEngine;

public static class TileSystemExtensions
{
	public static void ClampIndex(this TileSystem ts, ref TileIndex index)
	{
		index.row = Mathf.Clamp(index.row, 0, ts.RowCount - 1);
		index.column = Mathf.Clamp(index.column, 0, ts.ColumnCount - 1);
	}
}
