/*
 * Equality comparer for ulong keys, created on first Instance access and reused after that;
 * ChapterSpriteDictionary installs it after deserializing.
 */
using System.Collections.Generic;
using UnityEngine;

public class UlongComparer : IEqualityComparer<ulong>
{
	#region Fields

	static UlongComparer instance;

	#endregion

	#region Properties

	public static UlongComparer Instance
	{
		get { return instance ?? (instance = new UlongComparer()); }
	}

	#endregion

	#region Methods

	public bool Equals(ulong x, ulong y)
	{
		return x == y;
	}

	public int GetHashCode(ulong type)
	{
		return type.GetHashCode();
	}

	#endregion
}
