/*
 * Field-only property attribute keeping, in a readonly field, a method name given at construction.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class InspectorButtonAttribute : PropertyAttribute
{
    public readonly string MethodName;

    public InspectorButtonAttribute(string methodName)
    {
        this.MethodName = methodName;
    }
}
