/*
 * Equality comparer for DamageType that compares with == and hashes by integer value, shared
 * through one lazily created instance.
 */
using System.Collections.Generic;

public class DamageTypeComparer : IEqualityComparer<DamageType>
{
	static DamageTypeComparer instance = null;
	public static DamageTypeComparer Instance { get { return DamageTypeComparer.instance ?? (DamageTypeComparer.instance = new DamageTypeComparer()); } }

	public bool Equals(DamageType x, DamageType y)
	{
		return x == y;
	}

	public int GetHashCode(DamageType type)
	{
		return (int)type;
	}
}
