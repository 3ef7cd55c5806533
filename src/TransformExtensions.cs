/*
 * Extension methods that replace one coordinate of a Transform's world or local position, or add
 * an offset to one local coordinate, plus a shortcut that destroys all children through Utils.
 */
using UnityEngine;

public static class TransformExtensions
{
    public static void SetX(this Transform transform, float x)
    {
        // Transform.position returns a Vector3 copy, so the coordinate is changed on the copy and
        // written back. Assigning transform.position.x directly does not compile.
        Vector3 position = transform.position;
        position.x = x;
        transform.position = position;
    }

    public static void SetY(this Transform transform, float y)
    {
        Vector3 position = transform.position;
        position.y = y;
        transform.position = position;
    }

    public static void SetZ(this Transform transform, float z)
    {
        Vector3 position = transform.position;
        position.z = z;
        transform.position = position;
    }

    public static void SetLocalX(this Transform transform, float x)
    {
        Vector3 position = transform.localPosition;
        position.x = x;
        transform.localPosition = position;
    }

    public static void SetLocalY(this Transform transform, float y)
    {
        Vector3 position = transform.localPosition;
        position.y = y;
        transform.localPosition = position;
    }

    /// <summary>
    /// This adds to the current value rather than replacing it: a local x of 2 moved by -0.5
    /// becomes 1.5.
    /// </summary>
    public static void MoveLocalX(this Transform transform, float x)
    {
        Vector3 position = transform.localPosition;
        position.x += x;
        transform.localPosition = position;
    }

    public static void MoveLocalY(this Transform transform, float y)
    {
        Vector3 position = transform.localPosition;
        position.y += y;
        transform.localPosition = position;
    }

    /// <summary>
    /// Destroys every child of the transform.
    /// </summary>
    public static void DestroyChildren(this Transform transform)
    {
        Utils.DestroyChildrens(transform.gameObject);
    }
}
