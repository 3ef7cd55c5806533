/*
 * Equality comparer for TileSystemLayer.LayerType keys in hash collections: equality uses ==, the
 * hash is the flag's integer value, and Instance lazily creates and shares one comparer.
 */
using System.Collections.Generic;

/// <summary>
/// Comparator fro using TileSystemLayer.LayerType in HashMaps
/// </summary>
public class TileSystemLayerComparer : IEqualityComparer<TileSystemLayer.LayerType>
{
	private static TileSystemLayerComparer instance;

	public static TileSystemLayerComparer Instance
	{
		get
		{
			return instance ?? (instance = new TileSystemLayerComparer());
		}
	}

	public bool Equals(TileSystemLayer.LayerType x, TileSystemLayer.LayerType y)
	{
		return x == y;
	}

	public int GetHashCode(TileSystemLayer.LayerType type)
	{
		return (int)type;
	}
}
