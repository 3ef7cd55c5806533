using System;

/// <summary>
/// Serializable so Unity shows these fields in the inspector. A default instance has every field at
/// zero.
/// </summary>
[Serializable]
public struct ShakeParams
{
    /// <summary>
    /// The duration of the shake
    /// </summary>
    public float Duration;

    /// <summary>
    /// The maximum translation of the shake
    /// </summary>
    public float TranslationStrength;

    /// <summary>
    /// The maximum rotation of the shake
    /// </summary>
    public float RotationStrength;

    /// <summary>
    /// Number of times the shake will occur
    /// </summary>
    public int Vibrato;

    /// <summary>
    /// The random factor
    /// </summary>
    public float Randomness;
}
