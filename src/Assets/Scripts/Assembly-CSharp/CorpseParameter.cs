/*
 * Plain data bundle describing a dead character for a corpse: where it lies and faces, its width
 * and sorting, how it is animated, its sounds and mutation, and whether, when and which way it
 * rises again.
 */
using UnityEngine;

/// <summary>
/// What a <see cref="CorpseBehaviour"/> needs to stand for a dead character.
/// </summary>
public class CorpseParameter
{
    public Character Character;
    public CorpseType Type;
    public DamageType DeathType;
    public Vector3 Position;
    public Vector3 Direction;
    public float Width;
    public bool IsFalling;
    public string SortingLayerName;
    public int SortingOrder;
    public CharacterAsset CharacterAsset;
    public CharacterAnimationAsset AnimationAsset;
    public tk2dSpriteAnimation AnimationLibrary;
    public tk2dSpriteAnimation EffectLibrary;
    public CharacterSoundAsset Sounds;
    public CharacterMutation CurrentMutation;
    public bool Rise;
    public CustomAssetObject RiseAsset;
    public Range TimeToRise;
    public Vector3 RiseDirection;
    public bool RemoveCorpse;
}
