/*
 * Sets the trigger layers of the sibling TrapEffect at start from a single Targets choice: each
 * enum value maps to a fixed layer mask, and Both is the union of the three single-target masks.
 */
using UnityEngine;

[RequireComponent(typeof(TrapEffect))]
[SerializeInEditor("Trap Settings")]
public class TrapEffectSettings : BaseComponent
{
    [SerializeField]
    private TrapEffect trap;

    public enum TrapTarget
    {
        Both,
        Human,
        Zombie,
        WorldEnemy
    }

    [SerializeField]
    [SerializeInEditor("Targets")]
    private TrapTarget targets;

    public void Start()
    {
        // Cleared first, so a value outside the listed cases leaves the trap detecting nothing.
        trap.Trigger.Layers = 0;

        switch (targets)
        {
            case TrapTarget.Both: trap.Trigger.Layers = trap.Trigger.Layers = (1 << 29) | (1 << 9) | (1 << 8); break;
            case TrapTarget.Human: trap.Trigger.Layers = trap.Trigger.Layers = (1 << 9); break;
            case TrapTarget.Zombie: trap.Trigger.Layers = trap.Trigger.Layers = (1 << 8); break;
            case TrapTarget.WorldEnemy: trap.Trigger.Layers = trap.Trigger.Layers = (1 << 29); break;
            default: break;
        }
    }
}
