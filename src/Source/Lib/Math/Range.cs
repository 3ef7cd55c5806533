using System;
using UnityEngine;

/// <summary>
/// Range of float values between a minimum and a maximum.
/// </summary>
[Serializable]
public struct Range
{
    public float MinValue;
    public float MaxValue;

    public Range(float minValue, float maxValue)
    {
        MinValue = minValue;
        MaxValue = maxValue;
    }

    /// <summary>
    /// Random value inside the range.
    /// </summary>
    public float GetRandom()
    {
        return UnityEngine.Random.Range(MinValue, MaxValue);
    }

    /// <summary>
    /// Random value inside the range, always the same for a given seed.
    /// </summary>
    public float GetRandom(int seed)
    {
        var random = new System.Random(seed);
        return MinValue + (float)random.NextDouble() * (MaxValue - MinValue);
    }

    /// <summary>
    /// Clamps a value to the range.
    /// </summary>
    public float Clamp(float value)
    {
        return Mathf.Clamp(value, MinValue, MaxValue);
    }
}
