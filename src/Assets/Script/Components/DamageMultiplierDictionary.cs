/*
 * Serializable map from damage type to multiplier that installs DamageTypeComparer as its key
 * comparer once deserialized.
 */
using System;

[Serializable]
public class DamageMultiplierDictionary : UnityDictionary<DamageType, float>
{
	protected override void OnDeserialize()
	{
		SetComparer(DamageTypeComparer.Instance);
	}
}
