using UnityEngine;

/// <summary>
/// This component is present to allow stimulus emitted by spawned explosions onto the scene.
/// </summary>
public class ExplosionSpawner : BaseComponent
{
    [SerializeField]
    private ExplosionAsset asset;

    public void Spawn()
    {
        asset.CreateGameObject(transform);
    }

    /// <summary>
    /// With the defaults, the explosion has no parent and a zero position, applied as relative.
    /// </summary>
    public void SpawnAtPosition(Transform parent = null, Vector3 position = default(Vector3), bool relative = true)
    {
        asset.CreateGameObject(parent, position, relative);
    }
}
