/*
 * Sends its own object back to the pool whenever a scene loads, in play and preview modes only.
 * The subscription made in OnAwake is removed on destroy.
 */
using UnityEngine;

public class PoolRetriever : BaseComponent
{
    [ReadOnly]
    public Transform Prefab;

    protected override void OnAwake()
    {
        base.OnAwake();
        SceneLoader.OnLoadScene += DespawnInstance;
    }

    protected override bool OverrideExecutionMode(out Execution.Mode mode)
    {
        mode = Execution.Mode.Play | Execution.Mode.Preview;
        return true;
    }

    void DespawnInstance()
    {
        ComponentSingleton<GamePoolManager>.Instance.Despawn(transform);
    }

    private void OnDestroy()
    {
        SceneLoader.OnLoadScene -= DespawnInstance;
    }
}
