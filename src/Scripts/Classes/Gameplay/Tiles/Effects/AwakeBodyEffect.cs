/*
 * Wakes the Rigidbody2D of a detected object if that body is asleep.
 */
using C5;
using UnityEngine;

public sealed class AwakeBodyEffect : TriggerEffect
{
  public override void OnApplyOnGameObject(GameObject target)
  {
    Rigidbody2D body;
    if (target.GetComponent(out body))
    {
      if (body.IsSleeping())
      {
        body.WakeUp();
      }
    }
  }
}
