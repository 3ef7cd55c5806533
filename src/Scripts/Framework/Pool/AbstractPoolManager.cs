/*
 * Provides singleton pool managers on top of a PathologicalGames SpawnPool. On Awake it
 * instantiates a pool prefab from Resources, looks up the named SpawnPool, stores a reset snapshot
 * for every BaseComponent in each configured prefab keyed by PoolIndex, and creates a prefab pool
 * per prefab. Spawn and Despawn go through the pool when ExecutionMode covers the current scene
 * mode, and fall back to Instantiate and Destroy otherwise. The pool is cleaned after every scene
 * load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

public abstract class AbstractPoolManager<TManager> : ComponentSingleton<TManager>
    where TManager : ComponentSingleton<TManager>
{
    /// <summary>
    /// PoolName, PoolManagerSource and PoolSettingsSource are read in OnAwake, so a derived class
    /// must set them before this OnAwake body runs.
    /// </summary>
    public string PoolName { get; protected set; }

    public string PoolManagerSource { get; protected set; }

    public string PoolSettingsSource { get; protected set; }

    /// <summary>
    /// Parent for despawned instances, placed under this object at z = -100.
    /// </summary>
    public Transform PoolTransform;

    /// <summary>
    /// Keyed by PoolIndex; Dictionary.Add throws if two components across the prefabs share an
    /// index.
    /// </summary>
    private readonly Dictionary<int, BaseComponent.IResetComponent<BaseComponent>> resetComponents = new Dictionary<int, BaseComponent.IResetComponent<BaseComponent>>();
    private GameObject pools;

    private PoolSettingsAsset poolSettings;

    public SpawnPool SpawnPool { get; private set; }

    protected override void OnAwake()
    {
        base.OnAwake();
        SceneLoader.OnSceneLoaded += CleanPool;

        // The manager survives scene changes, which is why CleanPool is hooked to scene loads.
        DontDestroyOnLoad(gameObject);
        poolSettings = LoadPrefabAmount();
        pools = (GameObject)Instantiate(Resources.Load(PoolManagerSource));
        pools.CleanName();
        PoolTransform = pools.transform;
        PoolTransform.parent = gameObject.transform;
        PoolTransform.position = new Vector3(0, 0, -100f);

        SpawnPool = PoolManager.Pools[PoolName];

        foreach (var prefab in poolSettings.Prefabs)
        {
            Transform t = prefab.Prefab;
            if (t == null)
            {
                Debug.LogError("GamePoolManager: a prefab is null, please clean your pool.");
                continue;
            }

            // Inactive children are included. Null snapshots from Save are skipped, and components
            // with PoolIndex 0 or below are logged instead of stored.
            foreach (var resettableComponent in t.GetComponentsInChildren<BaseComponent>(true))
            {
                var resetComponent = resettableComponent.Save();

                if (resetComponent == null)
                {
                    continue;
                }
                if (resettableComponent.PoolIndex > 0)
                {
                    resetComponents.Add(resettableComponent.PoolIndex, resetComponent);
                }
                else
                {
                    Debug.LogError("GamePoolManager: Component " + resettableComponent + " PoolIndex is not set.");
                }
            }
        }

        // Each non-null prefab is registered after all snapshots exist. Preload uses Amount only
        // in Play scene mode and is clamped at 0, e.g. 5 stays 5, -3 becomes 0, and any other mode
        // gives 0.
        foreach (var prefab in poolSettings.Prefabs)
        {
            if (prefab.Prefab != null)
            {
                var pool = new PrefabPool(prefab.Prefab)
                {
                    preloadAmount = Mathf.Max((Execution.SceneMode == Execution.Mode.Play) ? prefab.Amount : 0, 0)
                };

                SpawnPool.CreatePrefabPool(pool);
            }
        }
    }

    /// <summary>
    /// Returns the snapshot stored for the component's PoolIndex, cast to the requested type. It
    /// returns default when the index is 0 or below, and also for an unknown index after logging
    /// it. The explicit cast throws if the stored snapshot is of another type.
    /// </summary>
    public TResetComponent GetResetComponent<TResetComponent, TBaseComponent>(BaseComponent component)
        where TResetComponent : BaseComponent.IResetComponent<TBaseComponent>
        where TBaseComponent : BaseComponent
    {
        if (component.PoolIndex <= 0)
        {
            return default(TResetComponent);
        }

        if (!resetComponents.ContainsKey(component.PoolIndex))
        {
            Debug.LogError(string.Format("Component requested: {0}, on object {1} @ index {2}, type: {3}, reset type: {4}",
                component.name,
                component.gameObject.name,
                component.PoolIndex,
                typeof(TResetComponent),
                typeof(TBaseComponent)));
            return default(TResetComponent);
        }

        return (TResetComponent)resetComponents[component.PoolIndex];
    }

    public void OnDestroy()
    {
        SceneLoader.OnSceneLoaded -= CleanPool;
    }

    /// <summary>
    /// Runs after each scene load and does nothing until SpawnPool has been assigned.
    /// </summary>
    private void CleanPool()
    {
        if (SpawnPool != null)
        {
            SpawnPool.Clean();
        }
    }

    private PoolSettingsAsset LoadPrefabAmount()
    {
        return Resources.Load<PoolSettingsAsset>(PoolSettingsSource);
    }

    public Transform Spawn(string prefabName, Transform parent = null, Vector3 position = default(Vector3), Quaternion rotation = default(Quaternion), bool receiveDespawn = true, bool cleanName = true)
    {
        // The prefab is resolved through the pool's name lookup, then passed to the Transform
        // overload.
        var prefab = SpawnPool.prefabs[prefabName];
        return Spawn(prefab, parent, position, rotation, receiveDespawn, cleanName);
    }

    /// <summary>
    /// In pooled modes a default all-zero rotation is replaced by identity before SpawnPool.Spawn.
    /// Otherwise the prefab is instantiated under parent, with position and rotation applied as
    /// local values.
    /// </summary>
    public Transform Spawn(Transform prefab, Transform parent = null, Vector3 position = default(Vector3), Quaternion rotation = default(Quaternion), bool receiveDespawn = true, bool cleanName = true)
    {
        if (ExecutionMode.HasAny(Execution.SceneMode))
        {
            if (rotation == default(Quaternion))
            {
                rotation = Quaternion.identity;
            }

            return SpawnPool.Spawn(prefab, position, rotation, parent);
        }
        Transform instance = Instantiate(prefab, parent);
        instance.localPosition = position;
        instance.localRotation = rotation == default(Quaternion) ? Quaternion.identity : rotation;
        return instance;
    }

    public Transform Spawn(GameObject prefab, Transform parent = null, Vector3 position = default(Vector3), Quaternion rotation = default(Quaternion), bool receiveDespawn = true, bool cleanName = true)
    {
        return Spawn(prefab.transform, parent, position, rotation, receiveDespawn, cleanName);
    }

    public TComponent Spawn<TComponent>(TComponent prefab, Transform parent = null, Vector3 position = default(Vector3), Quaternion rotation = default(Quaternion), bool receiveDespawn = true, bool cleanName = true)
        where TComponent : Component
    {
        return Spawn(prefab.transform, parent, position, rotation, receiveDespawn, cleanName).GetComponent<TComponent>();
    }

    /// <summary>
    /// Returns true when the object is gone or back in the pool. Null counts as done, and
    /// non-pooled modes destroy it. A spawned instance is activated, despawned under PoolTransform,
    /// and reset to local zero position and identity rotation. An object already in its prefab
    /// pool's despawned list, found through its PoolRetriever, also returns true, and anything else
    /// returns false.
    /// </summary>
    public bool Despawn(Transform despawn)
    {
        if (despawn == null)
        {
            return true;
        }

        if (ExecutionMode.HasAny(Execution.SceneMode) == false)
        {
            Destroy(despawn.gameObject);
            return true;
        }

        if (SpawnPool.IsSpawned(despawn))
        {
            despawn.gameObject.SetActive(true);
            SpawnPool.Despawn(despawn, PoolTransform);
            despawn.localPosition = Vector3.zero;
            despawn.localRotation = Quaternion.identity;
            return true;
        }

        var retriever = despawn.GetComponent<PoolRetriever>();

        if (retriever != null && retriever.Prefab != null && SpawnPool.prefabPools[retriever.Prefab].Despawned.Contains(despawn))
        {
            return true;
        }
        return false;
    }

    public bool Despawn(GameObject despawn)
    {
        return Despawn(despawn.transform);
    }

    public bool Despawn<TComponent>(TComponent despawn)
        where TComponent : Component
    {
        return Despawn(despawn.transform);
    }

    public void DespawnAtEndOfFrame(Transform despawn)
    {
        // The coroutine runs on this component, so destroying or disabling the manager before
        // frame end stops the despawn.
        StartCoroutine(DespawnAfterFrame(despawn));
    }

    IEnumerator DespawnAfterFrame(Transform despawn)
    {
        yield return Wait.ForEndOfFrame;
        Despawn(despawn);
    }

    public bool Contains(string prefabName)
    {
        return SpawnPool.prefabs.ContainsKey(prefabName);
    }

    /// <summary>
    /// Clears every prefab pool on the instantiated pool object, and with destroyPoolObject also
    /// destroys this manager's own GameObject.
    /// </summary>
    public void Clear(bool destroyPoolObject = false)
    {
        foreach (var prefabPool in pools.GetComponent<SpawnPool>().prefabPools.Values)
        {
            prefabPool.Clear();
        }
        if (destroyPoolObject)
        {
            Destroy(gameObject);
        }
    }
}
