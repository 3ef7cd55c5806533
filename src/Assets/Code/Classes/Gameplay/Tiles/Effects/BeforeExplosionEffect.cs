/*
 * Tells each detected character that an explosion is coming, giving this effect's position and the
 * radius of its sphere detection.
 */
using UnityEngine;

/// <summary>
/// Warns characters near an upcoming explosion
/// </summary>
public sealed class BeforeExplosionEffect : TriggerEffect
{
  public float ExplosionRadius { get { return (Trigger.Detection as SphereDetection).Radius; } }

  public override void OnApplyOnGameObject(GameObject target)
  {
    Character character;
    if (target != null && target.GetComponentInChildren(out character))
    {
      character.WillExplodeNearby(transform.position, ExplosionRadius);
    }
  }
}
