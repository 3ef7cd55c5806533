/*
 * Reflection helpers that find custom attributes, inherited ones included, on an object's runtime
 * type, on a field or on a method, and return the first match or a default. A null target does not
 * throw: the result is null for attribute lookups, default(TValue) for selected values and false
 * for HasAttribute.
 */
using System;
using System.Reflection;

public static class AttributeExtensions
{
    /// <summary>
    /// Runs valueSelector on the first matching attribute of obj's runtime type, not on the member
    /// obj was read from. Returns default(TValue) when obj is null or nothing matches, so a default
    /// result cannot tell absence from a real value.
    /// </summary>
    public static TValue GetAttributeValue<TAttribute, TValue>( this object obj, Func<TAttribute, TValue> valueSelector) where TAttribute : Attribute
    {
		if (obj != null)
        {
            // With inherit set to true, base classes are searched as well for attributes whose
            // usage allows inheritance; when several match, only the first returned is used.
            object[] att = obj.GetType().GetCustomAttributes(typeof(TAttribute), true);
            if (att.Length > 0)
            {
                TAttribute attribute = att[0] as TAttribute;
                if (attribute != null)
                    return valueSelector(attribute);
            }
        }

        return default(TValue);
    }

    public static TAttribute GetAttribute<TAttribute>( this object obj) where TAttribute : Attribute
    {
		if (obj != null)
        {
            object[] att = obj.GetType().GetCustomAttributes(typeof(TAttribute), true);
            if (att.Length > 0)
            {
                return att[0] as TAttribute;
            }
        }

        return default(TAttribute);
    }

    /// <summary>
    /// Reads attributes declared on the field itself, unlike the object overload, which reads the
    /// runtime type.
    /// </summary>
    public static TAttribute GetAttribute<TAttribute>(this FieldInfo info) where TAttribute : Attribute
    {
        if (info != null)
        {
            object[] att = info.GetCustomAttributes(typeof(TAttribute), true);
            if (att.Length > 0)
            {
                return att[0] as TAttribute;
            }
        }

        return default(TAttribute);
    }

    /// <summary>
    /// With inherit set to true, the base definitions of an overridden method are searched too.
    /// </summary>
    public static TAttribute GetAttribute<TAttribute>(this MethodInfo info) where TAttribute : Attribute
    {
        if (info != null)
        {
            object[] att = info.GetCustomAttributes(typeof(TAttribute), true);
            if (att.Length > 0)
            {
                return att[0] as TAttribute;
            }
        }

        return default(TAttribute);
    }

    /// <summary>
    /// Same lookup as the object overload of GetAttribute, reduced to whether a match was found.
    /// </summary>
    public static bool HasAttribute<TAttribute>(this object obj) where TAttribute : Attribute
    {
        if (obj != null)
        {
            object[] att = obj.GetType().GetCustomAttributes(typeof(TAttribute), true);
            if (att.Length > 0)
            {
                return att[0] as TAttribute != null;
            }
        }

        return false;
    }
}
