/*
 * Field-only property attribute holding a field name and two flags; the constructor takes tag
 * before fold, so calls must pass them in that order.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public class HashListAttribute : PropertyAttribute
{
    public string FieldName { get; private set; }
    public bool Fold { get; private set; }
    public bool Tag { get; private set; }

    public HashListAttribute(string fieldName, bool tag, bool fold)
    {
        FieldName = fieldName;
        Tag = tag;
        Fold = fold;
    }
}
