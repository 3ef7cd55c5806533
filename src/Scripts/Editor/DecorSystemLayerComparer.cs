/*
 * Equality comparer for DecorSystemLayer.LayerType keys in hash collections: two values are equal
 * when == holds, the hash is the enum's integer value, and one lazily created instance is shared
 * through Instance.
 */
using System.Collections.Generic;

/// <summary>
/// Comparator fro using DecorSystemLayer.LayerType in HashMaps
/// </summary>
public class DecorSystemLayerComparer : IEqualityComparer<DecorSystemLayer.LayerType>
{
	private static DecorSystemLayerComparer instance;

	public static DecorSystemLayerComparer Instance
	{
		get
		{
			return instance ?? (instance = new DecorSystemLayerComparer());
		}
	}

	public bool Equals(DecorSystemLayer.LayerType x, DecorSystemLayer.LayerType y)
	{
		return x == y;
	}

	public int GetHashCode(DecorSystemLayer.LayerType type)
	{
		return (int)type;
	}
}
