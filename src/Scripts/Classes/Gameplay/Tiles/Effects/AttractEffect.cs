/*
 * Turns a detected character toward this effect when it is unfrozen, not spitting, and not
 * stepping or climbing. Its move restarts at default speed only when the turn actually changed its
 * orientation.
 */
using UnityEngine;

public sealed class AttractEffect : TriggerEffect
{
  public override void OnApplyOnGameObject(GameObject target)
  {
    CharacterBehaviour behaviour;
    if (target.GetComponentInChildren(out behaviour) && !behaviour.Frozen && behaviour.Mutation.EffectType != MutationType.Spit && behaviour.Mover.State != MoveableState.Stepping && behaviour.Mover.State != MoveableState.Climbing && behaviour.Mover.State != MoveableState.StartClimbing)
    {
      // save orientation
      var orientation = behaviour.Mover.Orientation;
      behaviour.Mover.LookToward(transform.position);
      if (orientation != behaviour.Mover.Orientation)
      {
        behaviour.Mover.Stop(false);
        behaviour.Mover.Move(behaviour.DefaultSpeed);
      }
    }
  }
}
