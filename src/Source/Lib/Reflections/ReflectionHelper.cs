/*
 * Reflection helpers that list a type's fields, parameterless methods or members carrying every
 * requested attribute, and that read and write fields and properties by MemberInfo.
 * SetMemberFromJson routes each incoming value through a conversion step and then into
 * SetMemberValue, which logs failures instead of throwing. GetUnderlyingType and GetMemberValue
 * throw on unsupported member kinds, while GetMemberType and GetMemberAttribute return null.
 * IsTypeExists checks whether a type name resolves through Type.GetType.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class ReflectionHelper
{
    public const BindingFlags InstanceLookup = BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy;
    public const BindingFlags PrivateLookup = BindingFlags.NonPublic | BindingFlags.Instance;

    public static List<FieldInfo> GetFields(Type type,
                                            BindingFlags flags = BindingFlags.Public |
                                                                 BindingFlags.NonPublic |
                                                                 BindingFlags.Instance |
                                                                 BindingFlags.FlattenHierarchy |
                                                                 BindingFlags.GetField |
                                                                 BindingFlags.GetProperty,
                                            Type fieldType = null,
                                            Type[] attributes = null)
    {
        // A field is kept only when its type matches fieldType exactly (a subclass does not match)
        // and it carries all of the given attributes; a null attribute list keeps every field that
        // passes the type check.
        List<FieldInfo> fields = new List<FieldInfo>();

        FieldInfo[] fieldInfos = type.GetFields(flags);

        foreach (FieldInfo field in fieldInfos)
        {
            if (fieldType == null || field.FieldType == fieldType)
            {
                if (HasAttributes(field, attributes))
                {
                    fields.Add(field);
                }
            }
        }
        
        return fields;
    }

    public static List<MethodInfo> GetMethods(Type type,
                                              BindingFlags flags = BindingFlags.Instance | BindingFlags.Public |
                                                                   BindingFlags.NonPublic |
                                                                   BindingFlags.FlattenHierarchy,
                                              Type returnType = null,
                                              Type[] attributes = null)
    {
        List<MethodInfo> methods = new List<MethodInfo>();

        MethodInfo[] methodInfos = type.GetMethods(flags);

        foreach (MethodInfo method in methodInfos)
        {
            if (returnType == null || method.ReturnType == returnType)
            {
                // Besides the return-type and attribute filters, only methods taking no parameters
                // are returned.
                if (HasAttributes(method, attributes) && method.GetParameters().Length == 0)
                {
                    methods.Add(method);
                }
            }
        }
        
        return methods;
    }
    
    public static List<MemberInfo> GetMembers(Type type,
                                              BindingFlags flags = BindingFlags.Public |
                                                                   BindingFlags.NonPublic |
                                                                   BindingFlags.Instance |
                                                                   BindingFlags.FlattenHierarchy |
                                                                   BindingFlags.GetField |
                                                                   BindingFlags.GetProperty,
                                              Type[] attributes = null)
    {
        List<MemberInfo> memberInfos = new List<MemberInfo>();

        MemberInfo[] members = type.GetMembers(flags);

        foreach (MemberInfo info in members)
        {
            if (HasAttributes(info, attributes))
            {
                memberInfos.Add(info);
            }
        }
        
        return memberInfos;
    }

    public static void SetMember(this object obj, string name, object value, BindingFlags flags = BindingFlags.Public |
                                                                            BindingFlags.Instance |
                                                                            BindingFlags.NonPublic |
                                                                            BindingFlags.FlattenHierarchy |
                                                                            BindingFlags.GetField |
                                                                            BindingFlags.GetProperty |
                                                                            BindingFlags.SetProperty)
    {
        // Every member matching the name is written, and kinds other than field or property fall
        // into SetMemberValue's warning branch rather than stopping the loop.
        MemberInfo[] members = obj.GetType().GetMember(name, flags);
        foreach (MemberInfo info in members)
        {
            SetMemberValue(info, obj, value);
        }
    }

    public static void SetMemberFromJson(this object obj, 
                                         string name, 
                                         object value, 
                                         BindingFlags flags = BindingFlags.Public |
                                                              BindingFlags.Instance |
                                                              BindingFlags.NonPublic |
                                                              BindingFlags.FlattenHierarchy |
                                                              BindingFlags.GetField |
                                                              BindingFlags.GetProperty |
                                                              BindingFlags.SetProperty)
    {
        MemberInfo[] members = obj.GetType().GetMember(name, flags);
        foreach (MemberInfo info in members)
        {
            var member = info;
            if (member.MemberType == MemberTypes.Property)
            {
                // A property is looked up again by name on its declaring type, so the PropertyInfo
                // used from here on comes from that type.
                member = info.DeclaringType.GetProperty(name, flags);
            }

            // Whole numbers arrive boxed as long and are narrowed to the member's declared type;
            // Convert.ToInt32 and Convert.ToUInt32 throw OverflowException when the value does not
            // fit, and that exception is raised here, outside SetMemberValue's catch. Enum members
            // are given the Int32 value.
            if (value is long longNum)
            {
                var memberType = member.GetUnderlyingType();
                
                if (memberType == typeof(int) || memberType.IsEnum)
                {
                    SetMemberValue(member, obj, Convert.ToInt32(longNum));
                }
                else if (memberType == typeof(uint))
                {
                    SetMemberValue(member, obj,Convert.ToUInt32(longNum));
                }
                else if (memberType == typeof(ulong))
                {
                    SetMemberValue(member, obj,Convert.ToUInt64(longNum));
                }
                else if (memberType == typeof(long))
                {
                    SetMemberValue(member, obj,longNum);
                }
                else if (memberType == typeof(float))
                {
                    SetMemberValue(member, obj, Convert.ToSingle(longNum));
                }
                else if (memberType == typeof(double))
                {
                    SetMemberValue(member, obj, Convert.ToDouble(longNum));
                }
                else
                {
                    Debug.LogWarningFormat("Cannot find type of {0}", member.Name);
                }
            }
            else if (value is double doubleNum)
            {
                var memberType = member.GetUnderlyingType();
                if (memberType == typeof(float))
                {
                    SetMemberValue(member, obj, Convert.ToSingle(doubleNum));
                }
                else if (memberType == typeof(double))
                {
                    SetMemberValue(member, obj, doubleNum);
                }
                else
                {
                    Debug.LogWarningFormat("Cannot find type of {0}", member.Name);
                }
            }
            else if (value is IDeserializeByCopy deserializeValue)
            {
                // The member's current instance is updated in place and then written back, which
                // matters for value types because GetMemberValue returns a boxed copy. When the
                // current value is null or does not implement IDeserializeByCopy, nothing is
                // assigned and nothing is logged.
                var memberObj = member.GetMemberValue(obj);
                IDeserializeByCopy instanceDeserialize = memberObj as IDeserializeByCopy;

                if (instanceDeserialize != null)
                {
                    instanceDeserialize.ApplyDeserialize(deserializeValue);
                    SetMemberValue(member, obj, memberObj);
                }
            }
            else
            {
                // Any other value, including null, is assigned as is, so a type mismatch surfaces
                // only as the warning logged by SetMemberValue.
                SetMemberValue(member, obj, value);
            }
        }
    }

    public static Type GetUnderlyingType(this MemberInfo member)
    {
        // Methods report their return type and events their handler delegate type; any other kind,
        // such as a constructor or nested type, throws.
        switch (member.MemberType)
        {
            case MemberTypes.Event:
                return ((EventInfo) member).EventHandlerType;
            case MemberTypes.Field:
                return ((FieldInfo) member).FieldType;
            case MemberTypes.Method:
                return ((MethodInfo) member).ReturnType;
            case MemberTypes.Property:
                return ((PropertyInfo) member).PropertyType;
            default:
                throw new ArgumentException
                (
                    "Input MemberInfo must be if type EventInfo, FieldInfo, MethodInfo, or PropertyInfo"
                );
        }
    }

    private static bool HasAttribute(this MemberInfo member, Type attribute)
    {
        // A null entry in the attribute list counts as missing, and inherit: true also finds
        // attributes declared on overridden base members.
        return attribute != null && member.GetCustomAttributes(attribute, true).Length > 0;
    }

    private static bool HasAttributes(this MemberInfo member, params Type[] attributes)
    {
        // All listed attributes must be present; an empty or null list matches every member.
        if (attributes != null)
        {
            foreach (Type attribute in attributes)
            {
                if (!HasAttribute(member, attribute))
                {
                    return false;
                }
            }
        }

        return true;
    }

    public static Type GetMemberType(this MemberInfo member)
    {
        if (member != null)
        {
            // Unlike GetUnderlyingType, members other than fields and properties yield null
            // instead of throwing.
            switch (member.MemberType)
            {
                case MemberTypes.Field:
                    return (member as FieldInfo).FieldType;
                
                case MemberTypes.Property:
                    return (member as PropertyInfo).PropertyType;
            }
        }
        
        return null;
    }

    public static object GetMemberValue(this MemberInfo member, object obj)
    {
        switch (member.MemberType)
        {
            case MemberTypes.Field:
                return ((FieldInfo)member).GetValue(obj);

            case MemberTypes.Property:
                return ((PropertyInfo)member).GetValue(obj, null);

            default:
                throw new ArgumentException("Input MemberInfo must be if type FieldInfo or PropertyInfo");
        }
    }

    public static T GetMemberValue<T>(this MemberInfo member, object obj)
    {
        // The cast throws InvalidCastException when the stored value is not a T, and
        // NullReferenceException when T is a value type and the member holds null.
        return (T) GetMemberValue(member, obj);
    }

    public static TAttribute GetMemberAttribute<TAttribute>(this MemberInfo member) where TAttribute : Attribute
    {
        if (member != null)
        {
            var attributes = member.GetCustomAttributes(typeof(TAttribute), true);
            if (attributes.Length > 0)
            {
                // With several matching attributes, only the first returned by GetCustomAttributes
                // is used.
                return attributes[0] as TAttribute;
            }
        }

        return null;
    }

    public static void SetMemberValue(this MemberInfo member, object obj, object value)
    {
        // Failures are logged and swallowed so one bad member does not stop a caller that sets
        // many members in a loop; the property path also logs the full exception with its stack
        // trace.
        switch (member.MemberType)
        {
            case MemberTypes.Field:
                try
                {
                    ((FieldInfo)member).SetValue(obj, value);
                }
                catch (Exception exception)
                {
                    Debug.LogWarning("Cannot deserialize field " + member.Name + " - " + exception.Message);
                }

                break;

            case MemberTypes.Property:
                try
                {
                    ((PropertyInfo)member).SetValue(obj, value);
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                    Debug.LogWarning("Cannot deserialize property " + member.Name + " - " + exception.Message);
                }

                break;

            default:
                // Unsupported member kinds are only logged, unlike GetMemberValue, which throws
                // for them.
                Debug.LogWarning("Input MemberInfo " + member.Name + " must be if type FieldInfo or PropertyInfo on " + obj);
                
                break;
        }
    }
    
    public static bool IsTypeExists(string typeName, string assemblyName)
    {
        // The name is combined into "TypeName, AssemblyName" form so Type.GetType can search that
        // assembly and not only the calling assembly and the core library.
        return !typeName.IsNullOrEmpty() && Type.GetType($"{typeName}, {assemblyName}") != null;
    }

    public static bool IsTypeExists(string typeName)
    {
        // Without an assembly part, Type.GetType finds only types in the calling assembly or the
        // core library.
        return !typeName.IsNullOrEmpty() && Type.GetType(typeName) != null;
    }
}
