// Stand-in for the Unity engine: the copy behind Instantiate (a GameObject hierarchy with its components' serialized fields, or an asset's fields).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        private const BindingFlags DeclaredInstance = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private static readonly Dictionary<Type, bool> s_Serializable = new Dictionary<Type, bool>();
        private static readonly Dictionary<Type, bool> s_PlainStruct = new Dictionary<Type, bool>();
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        private sealed class Context
        {
            public readonly Dictionary<object, object> Map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        }

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                return CloneAsset(original);
            }
            var context = new Context();
            var clones = new List<GameObject>();
            GameObject clone = CloneHierarchy(source, context, clones);
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(context.Map))
            {
                if (pair.Key is Component from && !(pair.Key is Transform && pair.Key.GetType() == typeof(Transform)))
                {
                    CopyComponent(from, (Component)pair.Value, context);
                }
            }
            clone.name = source.name + "(Clone)";
            Transform t = clone.m_Transform;
            Transform s = source.m_Transform;
            if (parent != null)
            {
                t.SetParent(parent, false);
                if (position.HasValue)
                {
                    t.position = position.Value;
                    t.rotation = rotation.Value;
                }
                else if (worldSpace)
                {
                    t.position = s.position;
                    t.rotation = s.rotation;
                }
            }
            else
            {
                t.m_LocalPosition = position ?? s.position;
                t.m_LocalRotation = rotation ?? s.rotation;
                t.m_LocalScale = s.m_LocalScale;
            }
            foreach (GameObject go in clones)
            {
                go.m_Constructing = false;
            }
            EngineState.RefreshActive(clone);
            return original is GameObject ? clone : (Object)context.Map[original];
        }

        private static GameObject CloneHierarchy(GameObject source, Context context, List<GameObject> clones)
        {
            var clone = new GameObject(source.name, source.m_Transform.GetType(), true);
            clones.Add(clone);
            clone.m_ActiveSelf = source.m_ActiveSelf;
            clone.layer = source.layer;
            clone.tag = source.tag;
            clone.isStatic = source.isStatic;
            clone.hideFlags = source.hideFlags;
            context.Map[source] = clone;
            Transform from = source.m_Transform;
            Transform to = clone.m_Transform;
            context.Map[from] = to;
            to.m_LocalPosition = from.m_LocalPosition;
            to.m_LocalRotation = from.m_LocalRotation;
            to.m_LocalScale = from.m_LocalScale;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                {
                    continue;
                }
                context.Map[c] = EngineState.CreateComponent(c.GetType(), clone);
            }
            foreach (Transform child in from.m_Children)
            {
                if (child.m_Destroyed)
                {
                    continue;
                }
                GameObject childClone = CloneHierarchy(child.m_GameObject, context, clones);
                childClone.m_Transform.m_Parent = to;
                to.m_Children.Add(childClone.m_Transform);
            }
            return clone;
        }

        private static Object CloneAsset(Object original)
        {
            var context = new Context();
            Object copy = original.CloneShell();
            context.Map[original] = copy;
            CopyAllLevels(original, copy, context);
            copy.name = original.name + "(Clone)";
            copy.hideFlags = original.hideFlags;
            if (copy is ScriptableObject so)
            {
                EngineState.SendAwakeAndEnable(so);
            }
            return copy;
        }

        private static void CopyComponent(Component from, Component to, Context context)
        {
            (from as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
            {
                if (t == typeof(Behaviour))
                {
                    ((Behaviour)to).m_Enabled = ((Behaviour)from).m_Enabled;
                }
                else if (t != typeof(MonoBehaviour))
                {
                    CopyDeclared(t, from, to, context);
                }
            }
            (to as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        private static void CopyAllLevels(object from, object to, Context context)
        {
            (from as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            for (Type t = from.GetType(); t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ValueType); t = t.BaseType)
            {
                CopyDeclared(t, from, to, context);
            }
            (to as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        private static bool IsEngineType(Type t) => t.Assembly == typeof(Object).Assembly;

        private static FieldInfo[] Fields(Type t)
        {
            if (!s_Fields.TryGetValue(t, out FieldInfo[] fields))
            {
                var list = new List<FieldInfo>();
                bool engine = IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(DeclaredInstance))
                {
                    if (engine ? !typeof(Delegate).IsAssignableFrom(f.FieldType) : IsSerialized(f))
                    {
                        list.Add(f);
                    }
                }
                fields = list.ToArray();
                s_Fields[t] = fields;
            }
            return fields;
        }

        private static bool IsSerialized(FieldInfo f)
        {
            // Only public or [SerializeField] fields count, so a field marked only
            // [SerializeReference] is not copied; interface and abstract field types are rejected
            // too, though Unity can serialize them through SerializeReference.
            return !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType);
        }

        private static bool IsSerializableType(Type t)
        {
            if (s_Serializable.TryGetValue(t, out bool result))
            {
                return result;
            }
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                result = true;
            }
            else if (t.IsArray)
            {
                Type element = t.GetElementType();
                result = t.GetArrayRank() == 1 && !element.IsArray && !IsList(element) && IsSerializableType(element);
            }
            else if (IsList(t))
            {
                Type element = t.GetGenericArguments()[0];
                result = !element.IsArray && !IsList(element) && IsSerializableType(element);
            }
            else if (IsEngineType(t))
            {
                result = !typeof(Delegate).IsAssignableFrom(t);
            }
            else if (t.IsInterface || t.IsAbstract || (t.Namespace != null && t.Namespace.StartsWith("System")))
            {
                result = false;
            }
            else
            {
                result = t.IsDefined(typeof(SerializableAttribute), false);
            }
            s_Serializable[t] = result;
            return result;
        }

        private static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        private static void CopyDeclared(Type t, object from, object to, Context context)
        {
            foreach (FieldInfo f in Fields(t))
            {
                f.SetValue(to, CopyValue(f.GetValue(from), context));
            }
        }

        /// <summary>
        /// Plain serializable classes are copied by identity: a null stays null, and an object
        /// reached twice or through a cycle becomes one shared copy, whereas Unity's inline
        /// serialization turns null into a new instance and gives each field its own copy.
        /// </summary>
        private static object CopyValue(object value, Context context)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object o)
            {
                return context.Map.TryGetValue(o, out object mapped) ? mapped : o;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is Type || value is decimal)
            {
                return value;
            }
            if (value is Delegate)
            {
                return null;
            }
            if (type.IsValueType)
            {
                if (IsPlainStruct(type))
                {
                    return value;
                }
                object boxed = RuntimeHelpers.GetObjectValue(value);
                CopyAllLevels(value, boxed, context);
                return boxed;
            }
            if (context.Map.TryGetValue(value, out object existing))
            {
                return existing;
            }
            if (value is Array array)
            {
                if (array.Rank != 1)
                {
                    return array.Clone();
                }
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                context.Map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), context), i);
                }
                return copy;
            }
            if (IsList(type))
            {
                var copy = (IList)Activator.CreateInstance(type);
                context.Map[value] = copy;
                foreach (object item in (IList)value)
                {
                    if (!(item is Delegate))
                    {
                        copy.Add(CopyValue(item, context));
                    }
                }
                return copy;
            }
            // Nesting has no depth limit here; Unity stops serializing plain classes nested deeper
            // than ten levels.
            if (IsEngineType(type) || (!(type.Namespace ?? "").StartsWith("System") && type.IsDefined(typeof(SerializableAttribute), false)))
            {
                object copy = CreateRaw(type);
                context.Map[value] = copy;
                CopyAllLevels(value, copy, context);
                return copy;
            }
            if (value is IEnumerable && type.IsGenericType && (type.Namespace ?? "").StartsWith("System.Collections"))
            {
                try
                {
                    object copy = Activator.CreateInstance(type, value);
                    context.Map[value] = copy;
                    return copy;
                }
                catch (Exception)
                {
                    return value;
                }
            }
            return value;
        }

        private static bool IsPlainStruct(Type type)
        {
            if (!s_PlainStruct.TryGetValue(type, out bool plain))
            {
                plain = true;
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    Type ft = f.FieldType;
                    if (!(ft.IsPrimitive || ft.IsEnum || (ft.IsValueType && ft != type && IsPlainStruct(ft))))
                    {
                        plain = false;
                        break;
                    }
                }
                s_PlainStruct[type] = plain;
            }
            return plain;
        }

        private static object CreateRaw(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
        }
    }
}
