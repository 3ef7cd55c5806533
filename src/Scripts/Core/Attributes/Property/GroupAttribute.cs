/*
 * Field-only plain attribute, not a PropertyAttribute, holding a group name; a null name is stored
 * as an empty string.
 */
using System;

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public class GroupAttribute : Attribute
{
    public string Name { get; private set; }

    public GroupAttribute(string name)
    {
        Name = name ?? string.Empty;
    }
}
