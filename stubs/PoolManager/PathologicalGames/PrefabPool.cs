// Stand-in for PoolManager (Path-o-logical Games): the instances of one prefab, spawned and despawned.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    [System.Serializable]
    public class PrefabPool
    {
        public Transform prefab;
        public int preloadAmount = 1;
        public SpawnPool spawnPool;

        internal readonly List<Transform> spawned = new List<Transform>();
        internal readonly List<Transform> despawned = new List<Transform>();

        public PrefabPool(Transform prefab)
        {
            this.prefab = prefab;
        }

        public List<Transform> Despawned
        {
            get { return new List<Transform>(despawned); }
        }

        public int totalCount
        {
            get { return spawned.Count + despawned.Count; }
        }

        /// <summary>
        /// This stub never caps the pool. When none is despawned, it always instantiates a new one,
        /// while PoolManager can refuse or recycle the oldest through limitInstances, limitAmount
        /// and limitFIFO.
        /// </summary>
        internal Transform Take()
        {
            despawned.RemoveAll(t => t == null);
            Transform instance;
            if (despawned.Count > 0)
            {
                instance = despawned[despawned.Count - 1];
                despawned.RemoveAt(despawned.Count - 1);
            }
            else
            {
                instance = Object.Instantiate(prefab);
            }
            spawned.Add(instance);
            return instance;
        }

        internal bool Give(Transform instance)
        {
            if (!spawned.Remove(instance))
            {
                return false;
            }
            despawned.Add(instance);
            return true;
        }

        internal void Preload(Transform group)
        {
            while (totalCount < preloadAmount)
            {
                Transform instance = Object.Instantiate(prefab);
                instance.SetParent(group, false);
                instance.gameObject.SetActive(false);
                despawned.Add(instance);
            }
        }

        internal void Clean()
        {
            spawned.RemoveAll(t => t == null);
            despawned.RemoveAll(t => t == null);
        }

        public void Clear()
        {
            foreach (Transform instance in spawned)
            {
                if (instance != null)
                {
                    Object.Destroy(instance.gameObject);
                }
            }
            foreach (Transform instance in despawned)
            {
                if (instance != null)
                {
                    Object.Destroy(instance.gameObject);
                }
            }
            spawned.Clear();
            despawned.Clear();
        }
    }
}
