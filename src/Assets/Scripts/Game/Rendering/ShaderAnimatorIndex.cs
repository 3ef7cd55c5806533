/*
 * Exposes a static ShaderAnimatorIndex, cached in a static field and resolved through the base
 * GetIndex using IndexName; the setter replaces the cached instance.
 */
using UnityEngine;

public class ShaderAnimatorIndex : AssetElementIndex
{
    public const string IndexName = "ShaderAnimatorIndex";

    private static ShaderAnimatorIndex index;

    public static ShaderAnimatorIndex Index
    {
        get
        {
            return GetIndex(ref index, IndexName);
        }
        set
        {
            index = value;
        }
    }
}
