// Stand-in for the Unity engine: Shader, a named shader and the global shader properties (kept, never drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> s_PropertyIds = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        internal static readonly ShaderProperties Globals = new ShaderProperties();

        private Shader(string shaderName)
        {
            name = shaderName;
        }

        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            Shader shader;
            if (!s_Shaders.TryGetValue(name, out shader))
            {
                shader = new Shader(name);
                s_Shaders[name] = shader;
            }
            return shader;
        }

        public static int PropertyToID(string name)
        {
            lock (s_PropertyIds)
            {
                int id;
                if (!s_PropertyIds.TryGetValue(name, out id))
                {
                    id = s_PropertyIds.Count + 1;
                    s_PropertyIds[name] = id;
                }
                return id;
            }
        }

        public static void SetGlobalFloat(string name, float value) => Globals.Set(PropertyToID(name), value);
        public static void SetGlobalFloat(int nameID, float value) => Globals.Set(nameID, value);
        public static void SetGlobalVector(string name, Vector4 value) => Globals.Set(PropertyToID(name), value);
        public static void SetGlobalVector(int nameID, Vector4 value) => Globals.Set(nameID, value);
        public static void SetGlobalColor(string name, Color value) => Globals.Set(PropertyToID(name), value);
        public static void SetGlobalTexture(string name, Texture value) => Globals.Set(PropertyToID(name), value);
        public static float GetGlobalFloat(string name) => Globals.Get<float>(PropertyToID(name));
        public static Vector4 GetGlobalVector(string name) => Globals.Get<Vector4>(PropertyToID(name));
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

        public bool IsEmpty => m_Values.Count == 0;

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
