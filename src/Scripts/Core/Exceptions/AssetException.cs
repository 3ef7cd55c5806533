/*
 * Exception subclass adding nothing beyond the three usual constructors, each forwarding its
 * arguments to Exception.
 */
using System;

public class AssetException : Exception
{
	public AssetException() { }

	public AssetException(string message) : base(message) { }

	public AssetException(string message, Exception innerException) : base(message, innerException) { }
}
