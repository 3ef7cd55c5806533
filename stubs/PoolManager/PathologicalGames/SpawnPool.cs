// Stand-in for PoolManager (Path-o-logical Games): a pool that spawns prefab instances and keeps despawned ones for reuse.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        public List<PrefabPool> _perPrefabPoolOptions = new List<PrefabPool>();

        public readonly Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();
        public readonly Dictionary<Transform, PrefabPool> prefabPools = new Dictionary<Transform, PrefabPool>();

        public Transform group
        {
            get { return transform; }
        }

        private void Awake()
        {
            if (string.IsNullOrEmpty(poolName))
            {
                poolName = gameObject.name.Replace("(Clone)", "").Replace("Pool", "");
            }
            PoolManager.Pools[poolName] = this;
            foreach (PrefabPool pool in _perPrefabPoolOptions)
            {
                CreatePrefabPool(pool);
            }
        }

        private void OnDestroy()
        {
            SpawnPool registered;
            if (PoolManager.Pools.TryGetValue(poolName, out registered) && registered == this)
            {
                PoolManager.Pools.Remove(poolName);
            }
        }

        public void CreatePrefabPool(PrefabPool prefabPool)
        {
            if (prefabPool == null || prefabPool.prefab == null || prefabPools.ContainsKey(prefabPool.prefab))
            {
                return;
            }
            prefabPool.spawnPool = this;
            prefabPools.Add(prefabPool.prefab, prefabPool);
            prefabs[prefabPool.prefab.name] = prefabPool.prefab;
            prefabPool.Preload(group);
        }

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot, Transform parent)
        {
            PrefabPool prefabPool;
            if (!prefabPools.TryGetValue(prefab, out prefabPool))
            {
                prefabPool = new PrefabPool(prefab) { preloadAmount = 0 };
                CreatePrefabPool(prefabPool);
            }

            Transform instance = prefabPool.Take();
            instance.SetParent(parent != null ? parent : group, true);
            instance.position = parent != null ? parent.TransformPoint(pos) : pos;
            instance.rotation = parent != null ? parent.rotation * rot : rot;
            instance.gameObject.SetActive(true);
            instance.gameObject.BroadcastMessage("OnSpawned", SendMessageOptions.DontRequireReceiver);
            return instance;
        }

        public void Despawn(Transform instance, Transform parent)
        {
            foreach (PrefabPool prefabPool in prefabPools.Values)
            {
                if (prefabPool.Give(instance))
                {
                    instance.gameObject.BroadcastMessage("OnDespawned", SendMessageOptions.DontRequireReceiver);
                    instance.SetParent(parent != null ? parent : group, false);
                    instance.gameObject.SetActive(false);
                    return;
                }
            }
            Debug.LogWarning("SpawnPool " + poolName + ": " + instance.name + " was not spawned by this pool.");
        }

        public bool IsSpawned(Transform instance)
        {
            foreach (PrefabPool prefabPool in prefabPools.Values)
            {
                if (prefabPool.spawned.Contains(instance))
                {
                    return true;
                }
            }
            return false;
        }

        public void Clean()
        {
            foreach (PrefabPool prefabPool in prefabPools.Values)
            {
                prefabPool.Clean();
            }
        }
    }
}
