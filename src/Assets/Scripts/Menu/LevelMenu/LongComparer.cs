/*
 * Equality comparer for long values, shared through one lazily created instance; equality and
 * hashing use long's own.
 */
using System.Collections.Generic;

public class LongComparer : IEqualityComparer<long>
{
	#region Fields

	static LongComparer instance;

	#endregion

	#region Properties

	public static LongComparer Instance
	{
		get { return instance ?? (instance = new LongComparer()); }
	}

	#endregion

	#region Methods

	public bool Equals(long x, long y)
	{
		return x == y;
	}

	public int GetHashCode(long type)
	{
		return type.GetHashCode();
	}

	#endregion
}
