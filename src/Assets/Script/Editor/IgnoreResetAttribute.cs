using System;

/// <summary>
/// Ignore a variable in resetComponents
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public class IgnoreResetAttribute : Attribute
{
	/// <summary>
	/// Ignore a variable in resetComponents
	/// </summary>
	public IgnoreResetAttribute()
	{
	}
}
