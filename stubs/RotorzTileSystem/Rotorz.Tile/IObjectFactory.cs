// Stand-in for Rotorz Tile System: the object factory through which painted tiles get and lose their game objects.
using UnityEngine;

namespace Rotorz.Tile
{
    public interface IObjectFactoryContext
    {
        TileData Tile { get; }
    }

    public interface IObjectFactory
    {
        GameObject InstantiatePrefab(GameObject prefab, IObjectFactoryContext context);
        void DestroyObject(GameObject go, IObjectFactoryContext context);
    }

    internal sealed class ObjectFactoryContext : IObjectFactoryContext
    {
        public TileData Tile { get; set; }
    }

    public class DefaultRuntimeObjectFactory : IObjectFactory
    {
        private static IObjectFactory current;

        public static IObjectFactory Current
        {
            get { return current ?? (current = new DefaultRuntimeObjectFactory()); }
            set { current = value; }
        }

        public GameObject InstantiatePrefab(GameObject prefab, IObjectFactoryContext context)
        {
            return prefab == null ? null : Object.Instantiate(prefab);
        }

        public void DestroyObject(GameObject go, IObjectFactoryContext context)
        {
            if (go != null)
            {
                Object.Destroy(go);
            }
        }
    }
}
