/*
 * Configures a scream: sets the wake effect and detection radius, then triggers it by hand;
 * PlayEffect shows a visual scaled to the scream's size.
 */
using UnityEngine;

[System.Serializable]
public class ScreamAsset : CustomAssetObject
{
    [Group("Position")]
    public float Radius;

    [Group("Position")]
    public Vector3 OriginOffset;

    [Group("Behaviour")]
    public float ScreamDuration;

    [Group("Wake")]
    public bool TargetLookOnWake;

    [Group("Visual Effects")]
    public VisualEffect VisualEffect;

    /// <inheritdoc/>
    public override void LoadFromAsset(GameObject gameObject)
    {
        var wakeEffect = gameObject.GetComponent<WakeEffect>();
        // The wake option is set before the base load; the manual trigger fires only after the
        // radius is assigned.
        wakeEffect.TargetLookOnWake = TargetLookOnWake;

        base.LoadFromAsset(gameObject);
        gameObject.GetComponent<SphereDetection>().Radius = Radius;

        wakeEffect.Trigger.StartManualTrigger();
    }

    public void PlayEffect(Vector3 position)
    {
        var effect = EffectManager.Instance.PlayEffect(VisualEffect, position: position + OriginOffset);
        // Scales the effect to the diameter on all axes: Radius 3 gives scale 6, and Radius 0
        // gives zero.
        float diameter = Radius * 2;
        effect.localScale = new Vector3(diameter, diameter, diameter);
    }
}
