/*
 * Float interval for random values and clamping. The seeded overload builds a new System.Random on
 * each call, so one seed always yields the same value.
 */
using System;
using UnityEngine;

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

    public float GetRandom()
    {
        return UnityEngine.Random.Range(MinValue, MaxValue);
    }

    public float GetRandom(int seed)
    {
        var random = new System.Random(seed);
        return MinValue + (float)random.NextDouble() * (MaxValue - MinValue);
    }

    public float Clamp(float value)
    {
        return Mathf.Clamp(value, MinValue, MaxValue);
    }
}
