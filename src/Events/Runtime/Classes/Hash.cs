/*
 * Combines hash codes as seed × 31 plus the value's hash, and overflow wraps. HashObject hashes
 * null as zero.
 */
using System.Collections.Generic;

public static class Hash
{
	private const int Multiplier = 31;

	public static int HashObject(int seed, object value)
	{
		unchecked
		{
			return seed * Multiplier + (value == null ? 0 : value.GetHashCode());
		}
	}

	public static int HashValue<T>(int seed, T value)
	{
		unchecked
		{
			return seed * Multiplier + EqualityComparer<T>.Default.GetHashCode(value);
		}
	}
}
