/*
 * Holds one static level element index under a fixed name; the getter resolves it through the
 * inherited GetIndex, passing the cached field by reference, and the setter replaces it.
 */
using UnityEngine;
using System;

public class LevelElementIndex : AssetElementIndex
{
    public const string IndexName = "LevelElementIndex";
    
    private static LevelElementIndex index;
    
    static public LevelElementIndex Index
    {
        set { index = value; }
        get { return GetIndex<LevelElementIndex>(ref index, IndexName); }
    }
}
