/*
 * Field-only property attribute storing a float size, given at construction and fixed afterwards.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public class SeparatorAttribute : PropertyAttribute
{
    public float Size { get; private set; }

    public SeparatorAttribute(float size)
    {
        Size = size;
    }
}
