/*
 * Returns each detected object to the game pool by despawning its transform.
 */
using UnityEngine;

public class DespawnEffect : TriggerEffect
{

  public override void OnApplyOnGameObject(GameObject target)
  {
    ComponentSingleton<GamePoolManager>.Instance.Despawn(target.transform);
  }
}
