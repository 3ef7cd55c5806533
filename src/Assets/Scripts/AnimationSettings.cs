/*
 * Serializable animation configuration: AnimationSettings lists clip names with an optional
 * library override, and two enum-keyed dictionaries install their equality comparers after
 * deserialization.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimationSettings
{
    public bool OverrideLibrary;
    public tk2dSpriteAnimation Library;
    public string[] Clips;
    public bool PlayAnimation = true;

    public string GetRandom()
    {
        return Clips.GetRandom();
    }

    public bool HasClips()
    {
        return Clips != null && Clips.Length != 0;
    }

    public override int GetHashCode()
    {
        return Clips.GetHashCode();
    }

    /// <summary>
    /// Equality and hashing both use the Clips array reference, so two settings holding separate
    /// arrays with identical names are unequal.
    /// </summary>
    public override bool Equals(object obj)
    {
        var settings = obj as AnimationSettings;
        return settings != null && settings.Clips == Clips;
    }
}

[Serializable]
public class DamageAnimations : UnityDictionary<DamageType, AnimationSettings>
{
    public tk2dSpriteAnimation AnimationLibrary;

    protected override void OnDeserialize()
    {
        SetComparer(DamageTypeComparer.Instance);
    }
}

[Serializable]
public class AnimationsSettingsDictionary : UnityDictionary<Animations, AnimationSettings>
{
    public tk2dSpriteAnimation AnimationLibrary;

    protected override void OnDeserialize()
    {
        SetComparer(AnimationsComparer.Instance);
    }
}

public class AnimationsComparer : System.Collections.Generic.IEqualityComparer<Animations>
{
    private static AnimationsComparer instance;
    /// <summary>
    /// Created lazily on first use; hashing casts the enum to its int value.
    /// </summary>
    public static AnimationsComparer Instance => instance ?? (instance = new AnimationsComparer());
    public bool Equals(Animations x, Animations y) => x == y;
    public int GetHashCode(Animations type) => (int) type;
}
