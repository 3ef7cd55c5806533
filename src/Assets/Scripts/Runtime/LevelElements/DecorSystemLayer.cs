/*
 * Tags a decor system with a flag layer type, a sorting layer name and a render layer, and
 * provides an equality comparer for layer values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class DecorSystemLayer : BaseComponent
{
    /// <summary>
    /// Each value is a distinct bit, so several layers can be combined in a single mask field.
    /// </summary>
    [Flags]
    public enum LayerType
    {
        Foreground         = 1 << 0,
        Gameplay           = 1 << 1,
        Interior           = 1 << 2,
        Exterior           = 1 << 3,
        Middleground       = 1 << 4,
        Background         = 1 << 5,
        Sky                = 1 << 6,
        ExteriorParallax   = 1 << 7,
        ForegroundParallax = 1 << 8
    }

    public LayerType DecorLayer = LayerType.Gameplay;
    [SortingLayer]
    public string SortingLayer = "Default";
    [Layer]
    public LayerMask RenderLayer;
    
    protected override void OnAwake()
    {
        // The LayerMask's integer value is assigned directly as the GameObject's layer index.
        this.gameObject.layer =  (int)this.RenderLayer; 
    }
}

/// <summary>
/// Equality and hashing both use the plain integer value of the layer. The single instance is
/// created on first access.
/// </summary>
public class DecorLayerComparer : IEqualityComparer<DecorSystemLayer.LayerType>
{
    private static DecorLayerComparer instance;
    
    public static DecorLayerComparer Instance
    { 
        get { return instance ?? (instance = new DecorLayerComparer()); }
    }
    
    public bool Equals(DecorSystemLayer.LayerType x, DecorSystemLayer.LayerType y)
    {
        return x == y;
    }
    
    public int GetHashCode(DecorSystemLayer.LayerType type)
    {
        return ((int)type).GetHashCode();
    }

}
