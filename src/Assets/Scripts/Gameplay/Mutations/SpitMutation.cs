/*
 * Spit mutation; climbers may spit only when no blocking collider lies within one unit above their
 * capsule.
 */
using UnityEngine;

public class SpitMutation : CharacterMutation
{
    [SerializeField]
    [Group("Basic Spit")]
    public SpitSettings Basic;
    [Group("Crawler Spit")]
    public SpitSettings Crawler;
    [Group("Overlord Spit")]
    public SpitSettings Overlord;
    [Group("Tank Spit")]
    public SpitSettings Tank;
    [Group("Common")]
    public LayerMask blockingLayers;

    public override bool CanUse(CharacterBehaviour behaviour)
    {
        var result = true;

        if (behaviour is ClimberBehaviour)
        {
            // The circle's radius is the capsule's full width.
            result = Physics2D.CircleCastNonAlloc(behaviour.Capsule.GetPosition(), behaviour.Capsule.size.x, Vector2.up, DetectionHelper.CastCheck, 1, blockingLayers) <= 0;
        }

        return result;
    }
}
