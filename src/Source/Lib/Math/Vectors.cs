/*
 * Vector helpers for negating, mirroring one axis, clamping each component, snapping to a step and
 * converting world points to screen points with the origin at the top.
 */
using UnityEngine;

public static class Vectors
{
    public static readonly Vector3 Vector3Max = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);

    public static Vector3 Invert(this Vector3 vector)
    {
        return -vector;
    }

    public static Vector2 InvertX(Vector2 vector)
    {
        return new Vector2(-vector.x, vector.y);
    }

    public static Vector3 InvertY(Vector3 vector)
    {
        return new Vector3(vector.x, -vector.y, vector.z);
    }

    public static Vector2 InvertY(Vector2 vector)
    {
        return new Vector2(vector.x, -vector.y);
    }

    public static Vector3 Clamp(Vector3 vector, Vector3 min, Vector3 max)
    {
        return new Vector3(
            Mathf.Clamp(vector.x, min.x, max.x),
            Mathf.Clamp(vector.y, min.y, max.y),
            Mathf.Clamp(vector.z, min.z, max.z));
    }

    public static Vector3 RoundTo(this Vector3 vector, float nearest)
    {
        // A step of zero returns the vector unchanged instead of dividing by zero.
        if (nearest == 0f)
        {
            return vector;
        }

        // Each component snaps to the nearest multiple of the step: 0.7 with step 0.5 gives
        // round(1.4) = 1, so 0.5.
        return new Vector3(
            Mathf.Round(vector.x / nearest) * nearest,
            Mathf.Round(vector.y / nearest) * nearest,
            Mathf.Round(vector.z / nearest) * nearest);
    }

    public static Vector2 ToScreenSpace(Vector3 worldPosition)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(worldPosition);
        // Y is flipped so that zero is the top edge of the screen.
        return new Vector2(screen.x, Screen.height - screen.y);
    }
}
