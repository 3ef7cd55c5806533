/*
 * Object factory for the Rotorz tile system at runtime. It takes instances from the game's pool
 * when a prefab is pooled and returns them to the pool on destroy, falling back to Instantiate and
 * Destroy otherwise. Outside edition mode, OnAwake registers it as the current runtime factory.
 * OnAwake also resets this transform and all its ancestors to identity.
 */
using Rotorz.Tile;
using UnityEngine;

[AddComponentMenu("RTS Extras/PoolManager/Object Factory")]
public class PoolManagerFactory : BaseComponent, IObjectFactory
{
    protected override void OnAwake()
    {
        base.OnAwake();
        if (Execution.SceneMode != Execution.Mode.Edition)
        {
            Rotorz.Tile.DefaultRuntimeObjectFactory.Current = this;

            for (var root = transform; root != null; root = root.parent)
            {
                root.localPosition = Vector3.zero;
                root.localRotation = Quaternion.identity;
                root.localScale = Vector3.one;
            }
        }
    }

    GameObject IObjectFactory.InstantiatePrefab(GameObject prefab, Rotorz.Tile.IObjectFactoryContext context)
    {
        if (prefab == null)
        {
            return null;
        }

        if(Execution.SceneMode != Execution.Mode.Edition && ComponentSingleton<GamePoolManager>.Instance.SpawnPool.prefabPools.ContainsKey(prefab.transform))
        {
            var prefTransform = prefab.transform;
            // Create new instance using Pool Manager.
            Transform tr;
            // If spawning throws, the error is logged, with the current level name when a
            // GameManager exists. The whole pool is then cleared and the spawn retried once; a
            // second exception propagates.
            try
            {
                tr = ComponentSingleton<GamePoolManager>.Instance.Spawn(prefab.transform);
            }
            catch( System.Exception e )
            {
                Debug.LogException(GameManager.Instance != null ? new System.Exception(e.Message + " - in level: " + LevelManager.CurrentLevel.Name) : e );
                // Clean pool and retry
                ComponentSingleton<GamePoolManager>.Instance.Clear(true);
                tr = ComponentSingleton<GamePoolManager>.Instance.Spawn(prefTransform);
            }

            if (tr == null)
            {
                return null;
            }

            // The pooled instance takes the prefab's local position, rotation and scale.
            tr.localPosition = prefTransform.localPosition;
            tr.localRotation = prefTransform.localRotation;
            tr.localScale = prefTransform.localScale;

            return tr.gameObject;
        }

        // Create new instance in usual way.
        return Instantiate(prefab);
    }

    void IObjectFactory.DestroyObject(GameObject go, Rotorz.Tile.IObjectFactoryContext context)
    {
        if (go == null)
        {
            return;
        }

        // The tile's reference is cleared before the object is returned to the pool or destroyed.
        if (context.Tile != null)
        {
            context.Tile.gameObject = null;
        }

        // In edition mode, or when Despawn returns false because the pool does not take the
        // object, it is destroyed instead.
        if( Execution.SceneMode == Execution.Mode.Edition || !ComponentSingleton<GamePoolManager>.Instance.Despawn(go.transform))
        {
            Destroy(go);
        }
    }
}
