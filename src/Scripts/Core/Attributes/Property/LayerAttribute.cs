/*
 * Marker property attribute with no data and no AttributeUsage, so any target is allowed.
 */
using UnityEngine;

public class LayerAttribute : PropertyAttribute
{
    public LayerAttribute()
    {
    }
}
