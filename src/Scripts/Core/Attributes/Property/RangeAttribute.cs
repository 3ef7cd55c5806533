/*
 * Three field-only property attributes for numeric bounds: MinAttribute and MaxAttribute each keep
 * one float, while MultiRangeAttribute keeps a min, a max and any number of further field names
 * passed as trailing params arguments.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public class MinAttribute : PropertyAttribute
{
    public float Value { get; private set; }

    public MinAttribute(float value) { Value = value; }
}

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public class MaxAttribute : PropertyAttribute
{
    public float Value { get; private set; }

    public MaxAttribute(float value) { Value = value; }
}

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public class MultiRangeAttribute : UnityEngine.PropertyAttribute
{
    public float Min { get; private set; }
    public float Max { get; private set; }
    /// <summary>
    /// Empty array when the constructor gets no trailing names, since a params parameter with no
    /// arguments yields an empty array.
    /// </summary>
    public string[] OtherFieldNames { get; private set; }

    public MultiRangeAttribute(float min, float max, params string[] otherFieldNames)
    {
        this.OtherFieldNames = otherFieldNames;
        this.Max = max;
        this.Min = min;
    }
}
