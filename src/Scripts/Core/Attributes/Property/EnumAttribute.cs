/*
 * Marker property attribute with no data and no AttributeUsage, so any target is allowed.
 */
using UnityEngine;
public class EnumAttribute : PropertyAttribute
{
    public EnumAttribute()
    {
    }
}
