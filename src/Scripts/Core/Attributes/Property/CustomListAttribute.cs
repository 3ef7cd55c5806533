/*
 * Field-only property attribute carrying a name string, which is "Element" when the constructor
 * gets no argument.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public class CustomListAttribute : PropertyAttribute
{
    public string Name { get; private set; }

    public CustomListAttribute(string name = "Element")
    {
        Name = name;
    }
}
