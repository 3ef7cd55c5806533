/*
 * Stores a character's hit sounds keyed by damage type, setting a damage-type key comparer on
 * deserialization.
 */
using System;
using UnityEngine;

[Serializable]
public class DamageSounds : UnityDictionary<DamageType, FMODAsset>
{
	public tk2dSpriteAnimation AnimationLibrary;

	protected override void OnDeserialize()
	{
		SetComparer(DamageTypeComparer.Instance);
	}
}

public class CharacterSoundAsset : CustomAsset
{
	[Group("Hit Sounds")]
	public DamageSounds HitSounds;
}
