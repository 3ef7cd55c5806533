/*
 * Asset holding a serializable list of prefab and amount pairs, where each amount starts at 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolSettingsAsset : CustomAsset
{
    [System.Serializable]
    public class PoolPrefab
    {
        public Transform Prefab = null;
        public int Amount = 1;
    }

    public List<PoolPrefab> Prefabs;
    int componentIndex = 0;
}
