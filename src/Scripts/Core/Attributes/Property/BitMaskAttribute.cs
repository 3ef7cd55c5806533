/*
 * Property attribute that holds an enum type, set once when the attribute is built.
 */
using UnityEngine;
using System;

public class BitMaskAttribute : PropertyAttribute
{
    public Type EnumType { get; private set; }

    public BitMaskAttribute(Type enumType)
    {
        EnumType = enumType;
    }
}
