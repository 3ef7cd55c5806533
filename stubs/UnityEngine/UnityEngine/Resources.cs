// Stand-in for the Unity engine: Resources, assets loaded by path; there are no asset files here, only what a host or test registers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        public static void Register(string path, Object asset) => s_Assets[path] = asset;

        private static Object Match(Object asset, Type type)
        {
            if (!Object.IsAlive(asset))
            {
                return null;
            }
            if (type.IsInstanceOfType(asset))
            {
                return asset;
            }
            if (asset is GameObject go && (typeof(Component).IsAssignableFrom(type) || type.IsInterface))
            {
                return go.GetComponent(type);
            }
            return null;
        }

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type systemTypeInstance)
        {
            return path != null && s_Assets.TryGetValue(path, out Object asset) ? Match(asset, systemTypeInstance) : null;
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static AsyncOperation UnloadUnusedAssets()
        {
            var operation = new AsyncOperation();
            // The operation is done at once and unloads nothing; in Unity it runs over later
            // frames and frees assets nothing references.
            operation.SetDone();
            return operation;
        }

        internal static void ResetState() => s_Assets.Clear();
    }
}
