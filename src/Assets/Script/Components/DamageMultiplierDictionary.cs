using System;

/// <summary>
/// Multipliers applied to the damage received, by damage type.
/// </summary>
[Serializable]
public class DamageMultiplierDictionary : UnityDictionary<DamageType, float>
{
    protected override void OnDeserialize()
    {
        SetComparer(DamageTypeComparer.Instance);
    }
}
