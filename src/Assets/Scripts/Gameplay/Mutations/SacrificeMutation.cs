/*
 * Sacrifice mutation, usable in any movement state except climbing.
 */
using UnityEngine;

public class SacrificeMutation : CharacterMutation
{
    [Group("Visual Effects")]
    public VisualEffect LightEffect;

    public override bool CanUse(CharacterBehaviour behaviour)
    {
        return !(behaviour.Mover.State == MoveableState.Climbing);
    }
}
