/*
 * A single-ray detector that casts from Origin along Direction, optionally turned by the object's
 * rotation, for Distance units. FindGameObjects rebuilds Detected either from one tag-filtered hit
 * or from every buffered hit. Only the all-hits path runs obstacle filtering, along the ray or
 * from the origin depending on UseDirectionForObstacles, while IsDetecting just reports whether
 * anything on the layers is hit.
 */
using C5;
using UnityEngine;

public class LineDetection : TriggerDetection, INoAllocDetection
{
    [Tooltip("Compute direction depending on object direction")]
    public bool TransformDirection = true;
    public Vector3 Direction = Vector3.right;

    public Vector3 TransformedDirection
    {
        get { return ComputeDirection(); }
    }

    public float Distance = 1f;
    public bool UseDirectionForObstacles = true;
    public bool CastAll;
    
    /// <summary>
    /// Reused on every query instead of allocating; assigning its direction normalizes the vector,
    /// so the length of Direction does not change the cast.
    /// </summary>
    private Ray ray = new Ray(Vector3.zero, Vector3.zero);
    

    private Vector3 ComputeDirection()
    {
        if (!TransformDirection)
            return Direction;
        // Applies the transform's rotation but not its scale, so a rotated object casts along its
        // own facing.
        return transform.TransformDirection(Direction);
    }

    public bool IsDetecting()
    {
        ray.origin = Origin.position;
        ray.direction = TransformedDirection;

        // Skips the tag filters, so it can be true while FindGameObjects returns nothing.
        return (Trigger.IgnoreLayers ? Physics2D.RaycastNonAlloc(ray.origin, ray.direction, CastCheck, Distance)
                : Physics2D.RaycastNonAlloc(ray.origin, ray.direction, CastCheck, Distance, Trigger.Layers)) >= 1;
    }

    public override HashedArrayList<GameObject> FindGameObjects()
    {
        Detected.Clear();
        ray.origin = Origin.position;
        ray.direction = TransformedDirection;

        if (CastAll)
        {
            var hitNumber = DetectionHelper.RayCastAll(Detected, Hits,
                ray.origin,
                ray.direction,
                Distance,
                Trigger.IgnoreLayers,
                Trigger.Layers,
                Trigger.IgnoreWithTags,
                Trigger.WithTags,
                Trigger.IgnoreWithoutTags,
                Trigger.WithoutTags,
                Trigger.WithAllTags,
                Trigger.WithoutAllTags,
                Trigger.InvertTagsMatch);
            FilterObstacles(hitNumber, null, Hits, UseDirectionForObstacles, ray.direction);
        }
        else
        {
            DetectionHelper.RayCast(Detected,
                ray.origin,
                ray.direction,
                Distance,
                Trigger.IgnoreLayers,
                Trigger.Layers,
                Trigger.IgnoreWithTags,
                Trigger.WithTags,
                Trigger.IgnoreWithoutTags,
                Trigger.WithoutTags,
                Trigger.WithAllTags,
                Trigger.WithoutAllTags,
                Trigger.InvertTagsMatch);
        }

        return Detected;
    }
}
