/*
 * Pushes detected objects without the NoForce tag, using the same direction and layer-multiplier
 * rules as an explosion but with no distance falloff or damage. Characters are pushed through
 * their Mover with ForceType and are skipped while frozen; other objects get a direct AddForce on
 * their body.
 */
using UnityEngine;

public class RepulseEffect : TriggerEffect
{
    public DamageType ForceType;
    public float Force;
    public ForceMultipliers ForceMultipliers;
    public ForceMode2D ForceMode;
    public bool CustomForceDirection;
    public Vector3 ForceDirection;
    public bool TransformForceDirection;

    public override void OnApplyOnGameObject(GameObject target)
    {
        if (target.HasAnyTags(Tag.NoForce) == false &&
            target.GetComponentInChildren(out Rigidbody2D body))
        {
            if (target.GetComponentInChildren(out Character character))
            {
                if (!character.Behaviour.Frozen)
                {
                    Vector2 dir = GetDirection(character.Behaviour.Mover.transform);
                    // The layer index becomes its mask bit, e.g. layer 9 becomes 512, which is the
                    // key for ForceMultipliers.
                    character.Behaviour.Mover.ApplyForce(GetForce(dir * Force, (Layer)(1 << target.layer)), ForceMode, ForceType);
                }
            }
            else
            {
                Vector2 dir = GetDirection(body.transform);
                body.AddForce(GetForce(dir * Force, (Layer)(1 << target.layer)), ForceMode);
            }
        }
    }

    private Vector2 GetDirection(Transform target)
    {
        // Without a custom direction the push points from 2 units below the detection origin
        // toward the target, so targets level with the origin are pushed slightly upward.
        return CustomForceDirection ?
            TransformForceDirection ?
            transform.TransformDirection(ForceDirection) :
            ForceDirection :
            (target.position - (Trigger.Detection.Origin.position - (Vector3.up * 2f))).normalized;
    }

    private Vector2 GetForce(Vector2 baseForce, Layer layer)
    {
        // Layers missing from ForceMultipliers keep the unscaled force.
        if (ForceMultipliers.Count > 0 && ForceMultipliers.TryGetValue(layer, out float mult))
            baseForce *= mult;
        return baseForce;
    }
}
