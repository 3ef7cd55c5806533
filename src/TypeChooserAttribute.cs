/*
 * Field attribute carrying a base Type and an InheritOnly flag for the editor.
 */
using System;

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public class TypeChooserAttribute : UnityEngine.PropertyAttribute
{
    public Type Type { get; private set; }
    public bool InheritOnly { get; private set; }

    public TypeChooserAttribute(Type type = null, bool inheritOnly = true)
    {
        // A null type becomes object.
        Type = type ?? typeof(object);
        InheritOnly = inheritOnly;
    }
}
