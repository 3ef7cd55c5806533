// Stand-in for the Unity engine: Shader, a named shader and the global shader properties (kept, never drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> s_PropertyIds = new Dictionary<string, int>();
        internal static readonly ShaderProperties Globals = new ShaderProperties();

        public static int PropertyToID(string name)
        {
            lock (s_PropertyIds)
            {
                int id;
                if (!s_PropertyIds.TryGetValue(name, out id))
                {
                    // IDs count up from 1 in order of first request, so a name can get a different
                    // number than Unity gives it; only compare IDs from this same run.
                    id = s_PropertyIds.Count + 1;
                    s_PropertyIds[name] = id;
                }
                return id;
            }
        }

        public static void SetGlobalFloat(string name, float value) => Globals.Set(PropertyToID(name), value);
        public static void SetGlobalVector(string name, Vector4 value) => Globals.Set(PropertyToID(name), value);
    }

    internal sealed class ShaderProperties
    {
        private readonly Dictionary<int, object> m_Values = new Dictionary<int, object>();

        public void Set(int id, object value)
        {
            m_Values[id] = value;
        }

        public T Get<T>(int id)
        {
            object value;
            if (m_Values.TryGetValue(id, out value) && value is T)
            {
                return (T)value;
            }
            return default(T);
        }

        public bool Has(int id) => m_Values.ContainsKey(id);

        public void Clear() => m_Values.Clear();

        public void CopyFrom(ShaderProperties other)
        {
            m_Values.Clear();
            foreach (KeyValuePair<int, object> pair in other.m_Values)
            {
                m_Values[pair.Key] = pair.Value;
            }
        }
    }
}
