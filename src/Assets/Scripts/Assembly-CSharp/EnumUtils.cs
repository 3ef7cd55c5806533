/*
 * Wraps Enum.GetNames so callers pass the enum as a type argument.
 */
using System;

public static class EnumUtils
{
    public static string[] GetNames<T>() where T : struct, Enum
    {
        return Enum.GetNames(typeof(T));
    }
}
