/*
 * Static extension helpers for snapping floats and vectors to a grid step, comparing values within
 * a tolerance, testing parity and drawing seeded random numbers; RoundTo is built from CeilTo and
 * FloorTo, and the vector overloads apply FloorTo per component.
 */
using System;
using UnityEngine;

public static class MathHelper
{
    public const float Epsilon = 0.0001f;
    
    public static float CeilTo(this float number, float nearest)
    {
        // The remainder keeps the sign of number, so the branches cover both sides of zero: 7.3
        // with step 2 gives 1.3, truncates 3.65 to 3 and returns 8; -7.3 gives -1.3, truncates to
        // -3 and returns -6. A zero step yields NaN here, which fails both tests and returns
        // number unchanged.
        float lesser =  number % nearest;
        if (lesser > 0)
        {
            return (int)(number / nearest) * nearest + nearest;
        }

        if (lesser < 0)
        {
            return (int) (number / nearest) * nearest;
        }

        return number;
    }

    public static float FloorTo(this float number, float nearest)
    {
        float lesser =  number % nearest;

        if (lesser > 0)
        {
            return (int) (number / nearest) * nearest;
        }
        
        if (lesser < 0)
        {
            // Truncation moves negative values toward zero, so one more step is subtracted: -7.3
            // with step 2 truncates to -6 and returns -8.
            return (int) (number / nearest) * nearest - nearest;
        }

        return number;
    }

    public static Vector3 FloorTo(this Vector3 vector, float nearest)
    {
        return new Vector3(vector.x.FloorTo(nearest), vector.y.FloorTo(nearest), vector.z.FloorTo(nearest));
    }

    public static Vector3 FloorTo(this Vector3 vector, Vector3 nearest)
    {
        return new Vector3(vector.x.FloorTo(nearest.x), vector.y.FloorTo(nearest.y), vector.z.FloorTo(nearest.z));
    }

    public static float RoundTo(this float number, float nearest)
    {
        float ceil = CeilTo(number, nearest);
        float floor = FloorTo(number, nearest);
        
        // The strict comparison sends exact midpoints to the floor: 5 with step 2 has floor 4 and
        // ceil 6, both 1 away, so 4 is returned.
        if (number - floor > ceil - number)
        {
            return ceil;
        }
        
        return floor;
    }

    public static bool AlmostEquals(this float number1, float number2, float precision = Epsilon)
    {
        return Mathf.Abs(number1 - number2) <= precision;
    }

    public static bool AlmostEquals(this Vector3 v1, Vector3 v2, float precision = Epsilon)
    {
        // The tolerance is compared with the squared distance, so the default 0.0001 accepts
        // vectors up to 0.01 apart.
        return Vector3.SqrMagnitude(v1 - v2) <= precision;
    }

    public static bool IsEven(this int number)
    {
        return number % 2 == 0;
    }

    public static float RandomRange(float number1, float number2, int seed)
    {
        // The global Unity generator is seeded, so the same seed and bounds give the same result,
        // and the time-based reseed afterwards replaces whatever sequence other callers had
        // seeded.
        UnityEngine.Random.InitState(seed);
        float result = UnityEngine.Random.Range(number1, number2);
        ResetRandomSeed();
        return result;
    }

    public static int RandomRange(int number1, int number2, int seed)
    {
        UnityEngine.Random.InitState(seed);
        // Unity's integer Range excludes the upper bound.
        int result = UnityEngine.Random.Range(number1, number2);

        ResetRandomSeed();
        return result;
    }
    
    private static void ResetRandomSeed()
    {
        UnityEngine.Random.InitState((int)DateTime.Now.Ticks);
    }
}
