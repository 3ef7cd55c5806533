/*
 * Destroys the object when the pool despawns it, so the object is never reused.
 */
using UnityEngine;

public class DeleteOnDespawn : BaseComponent
{
    private void OnDespawned ()
    {
        if (ShowDebug)
        {
            Debug.Log("DeleteOnDespawn :: Delete gameobject " + gameObject.name);
        }
        Destroy(gameObject);
    }
}
