/*
 * Describes one component as shown in the level editor. FromComponent checks the component's
 * visibility and dev-only flags, then copies every visible member marked with
 * SerializeInEditorAttribute, with its current value, into Fields keyed by member.
 * GetSupportedType maps a member's runtime type to SupportedType, and CompareTo orders
 * ObjectSettings entries first.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

public class EditorComponent : IComparable
{
    public enum SupportedType
    {
        /// <summary>
        /// Values start at 1, so the default of 0, which GetSupportedType returns on failure,
        /// matches no member.
        /// </summary>
        UsignedShort = 1,
        Short,
        UnsignedInt,
        Int,
        UnsignedLong,
        Long,
        Float,
        Bool,
        String,
        Vector2,
        Vector3,
        Vector4,
        Range,
        Enum,
        Level,
        LocalizableString,
        TutorialPageList
    }

    /// <summary>
    /// Lookup uses the exact type, so a concrete enum type does not match the Enum entry; only
    /// typeof(Enum) itself does.
    /// </summary>
    static readonly Dictionary<Type, SupportedType> TypesMatch = new Dictionary<Type, SupportedType>()
    {
        {typeof(ushort), SupportedType.UsignedShort},
        {typeof(short), SupportedType.Short},
        {typeof(uint), SupportedType.UnsignedInt},
        {typeof(int), SupportedType.Int},
        {typeof(ulong), SupportedType.UnsignedLong},
        {typeof(long), SupportedType.Long},
        {typeof(float), SupportedType.Float},
        {typeof(bool), SupportedType.Bool},
        {typeof(string), SupportedType.String},
        {typeof(UnityEngine.Vector2), SupportedType.Vector2},
        {typeof(UnityEngine.Vector3), SupportedType.Vector3},
        {typeof(UnityEngine.Vector4), SupportedType.Vector4},
        {typeof(Range), SupportedType.Range},
        {typeof(Enum), SupportedType.Enum},
        {typeof(Level), SupportedType.Level},
        {typeof(LocalizableString), SupportedType.LocalizableString},
        {typeof(List<TutorialSettings.Page>), SupportedType.TutorialPageList}
    };

    public Dictionary<MemberInfo, object> Fields;
    public Type Type { get; private set; }
    public string Name { get; private set; }
    public BaseComponent Data { get; private set; }

    /// <summary>
    /// Chains to the name-only constructor first, so Fields is always created. An empty name falls
    /// back to the type's simple name.
    /// </summary>
    public EditorComponent(Type type, BaseComponent data, string name = "") : this(name)
    {
        Type = type;
        Data = data;
        Name = (name.IsNullOrEmpty()) ? Type.Name : name;
    }

    public EditorComponent(string name = "")
    {
        Name = name;
        Fields = new Dictionary<MemberInfo, object>();
    }

    public void AddField(MemberInfo fieldInfo, object value)
    {
        if (fieldInfo != null)
        {
            // Assigning through the indexer means adding the same member twice keeps the last
            // value.
            Fields[fieldInfo] = value;
        }
    }

    public static EditorComponent FromComponent(BaseComponent component)
    {
        // Returns null when EditorVisibility evaluates false, or when it is dev-only and the user
        // is not a developer.
        if (!component.EditorVisibility || (component.EditorVisibility.DevOnly && !UserManager.IsUserDev))
        {
            return null;
        }
        
        EditorComponent editorComponent = null;
        
        SerializeInEditorAttribute componentAttr = component.GetAttribute<SerializeInEditorAttribute>();
        // Without a visible SerializeInEditor attribute on the class, the result is null rather
        // than an empty EditorComponent.
        if (componentAttr != null && componentAttr.VisibleInEditor)
        {
            if (componentAttr.DevOnly && !UserManager.IsUserDev)
            {
                return null;
            }

            Type type = component.GetType();
            string name = component.EditorVisibility.CustomName;
            // A custom name from EditorVisibility wins over the attribute's name. If both are
            // empty, the constructor uses the type name.
            name = (name.IsNullOrEmpty()) ? componentAttr.Name : name;
            editorComponent = new EditorComponent(type, component, name);
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy | BindingFlags.GetField | BindingFlags.GetProperty;
            IEnumerable<MemberInfo> members = ReflectionHelper.GetMembers(type, flags, new Type[] { typeof(SerializeInEditorAttribute) });
            foreach (MemberInfo memberInfo in members)
            {
                object[] attributes = memberInfo.GetCustomAttributes(typeof(SerializeInEditorAttribute), true);
                if (attributes.Length == 0)
                {
                    continue;
                }
                
                // Only the first matching attribute is read. Hidden members, and dev-only members
                // for non-developers, are left out.
                SerializeInEditorAttribute atrr = (attributes[0] as SerializeInEditorAttribute);
                if (atrr.VisibleInEditor)
                {
                    if (!atrr.DevOnly || UserManager.IsUserDev)
                    {
                        editorComponent.AddField(memberInfo, ReflectionHelper.GetMemberValue(memberInfo, component));
                    }
                }
            }
        }

        return editorComponent;
    }

    public int CompareTo(object obj)
    {
        EditorComponent item = obj as EditorComponent;
        if (item != null)
        {
            // When this entry is ObjectSettings, the result is -1 even against another
            // ObjectSettings. Otherwise an ObjectSettings argument gives 1, and every other case,
            // including a non-EditorComponent argument, gives 0.
            if (Type == typeof(ObjectSettings))
            {
                return -1;
            }
            else if(item.Type == typeof(ObjectSettings))
            {
                return 1;
            }
        }

        return 0;
    }

    public static bool GetSupportedType(Type realType, out SupportedType type)
    {
        if (TypesMatch.ContainsKey(realType))
        {
            type = TypesMatch[realType];
            return true;
        }

        type = default(SupportedType);
        return false;
    }
}
