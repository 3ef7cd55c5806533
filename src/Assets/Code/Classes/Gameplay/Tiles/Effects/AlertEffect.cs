/*
 * Alerts characters that its trigger catches, passing this effect's position and radius, and keeps
 * that radius in step with a sphere detection when the trigger uses one.
 */
using UnityEngine;

public sealed class AlertEffect : TriggerEffect
{
  public GameObject Alerter;

  public bool RelaySource;

  float alertRadius;
  public float AlertRadius
  {
    get
    {
      return alertRadius;
    }
    // Writing the radius also resizes a SphereDetection, so later scans cover the new area.
    set
    {
      alertRadius = value;
      var detection = Trigger.Detection as SphereDetection;
      if (detection != null)
      {
        detection.Radius = alertRadius;
      }
    }
  }

  void OnSpawned()
  {
    var detection = Trigger.Detection as SphereDetection;
    if (detection != null)
    {
      alertRadius = detection.Radius;
    }
  }

  public override void OnApplyOnGameObject(GameObject target)
  {
    Character character;
    if (target != null && Alerter != target && target.GetComponentInChildren(out character) && !character.Behaviour.Frozen)
    {
      character.OnAlert(RelaySource ? Alerter : null, gameObject.transform.position, AlertRadius);
    }
  }
}
