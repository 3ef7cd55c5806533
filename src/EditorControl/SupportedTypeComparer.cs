/*
 * Equality comparer for EditorComponent.SupportedType that compares values directly and hashes by
 * the enum's integer value.
 */
using System.Collections.Generic;

public class SupportedTypeComparer : IEqualityComparer<EditorComponent.SupportedType>
{
    public static SupportedTypeComparer Instance
    {
        // Created on first access and reused afterwards.
        get { return instance ?? (instance = new SupportedTypeComparer()); }
    }

    private static SupportedTypeComparer instance;

    public bool Equals(EditorComponent.SupportedType x, EditorComponent.SupportedType y)
    {
        return x == y;
    }

    public int GetHashCode(EditorComponent.SupportedType type)
    {
        return (int) type;
    }
}
