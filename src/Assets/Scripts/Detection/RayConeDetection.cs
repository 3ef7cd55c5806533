/*
 * A fan of rays spread evenly across Angle degrees around GeneralDirection, turned by
 * DeviationAngle, is precomputed into rays and reused until a shape property or the transform's
 * forward vector changes. Setters flag needUpdate, and UpdateAngles rebuilds lazily at the start
 * of IsDetecting and FindGameObjects. LookAt, SetOrientationAngle and ResetDeviatonAngle steer the
 * fan by rewriting the deviation, while the inverted sign flips every ray at cast time without a
 * rebuild.
 */
using System;
using C5;
using UnityEngine;
using UnityEngine.Serialization;

[SerializeInEditor]
public class RayConeDetection : TriggerDetection, INoAllocDetection
{
    [SerializeField]
    [Direction(DirectionAxis.X)] 
    private Vector3 generalDirection = new Vector3(1, 0, 0);

    [SerializeInEditor]
    public Vector3 GeneralDirection
    {
        get => generalDirection;
        set
        {
            generalDirection = value;
            needUpdate = true;
        }
    }

    [SerializeField]
    [Range(-90, 90)]
    [FormerlySerializedAs("DeviationAngle")]
    private float deviationAngle;

    [SerializeInEditor]
    public float DeviationAngle
    {
        get => deviationAngle;
        set
        {
            deviationAngle = value;
            needUpdate = true;
        }
    }

    [SerializeField]
    [FormerlySerializedAs("Distance")]
    private float distance = 20;

    [SerializeInEditor]
    public float Distance
    {
        get => distance;
        // Distance only sets the cast length, which is read at each cast, so no rebuild is
        // flagged.
        set { distance = value; }
    }

    [SerializeField]
    [Range(0, 360)]
    [FormerlySerializedAs("Angle")]
    private float angle = 70f;

    [SerializeInEditor]
    public float Angle
    {
        get => angle;
        set
        {
            angle = value;
            needUpdate = true;
        }
    }

    [SerializeField]
    [Min(3)]
    [FormerlySerializedAs("RayCount")]
    private int rayCount = 5;

    [SerializeInEditor]
    public int RayCount
    {
        get => rayCount;
        set
        {
            rayCount = value;
            needUpdate = true;
        }
    }

    public bool CastAll;

    /// <summary>
    /// Built by UpdateAngles from the settings and stored as Vector2, so any z component of the
    /// rotated directions is dropped.
    /// </summary>
    [NonSerialized]
    private Vector2[] rays;

    [SerializeField] 
    private Transform root;
    
    private float startAngle;
    private float subAngle;
    private Vector3 previousFoward;
    /// <summary>
    /// Either 1 or -1; multiplies each ray at cast time.
    /// </summary>
    private int inverted = 1;
    private bool needUpdate;

    private void Start()
    {
        OnSpawned();
    }

    private void OnSpawned()
    {
        InitializeOnSpawn(Initialize);
    }

    private void Initialize()
    {
        UpdateAngles();
    }

    /// <summary>
    /// Example with Angle 70 and RayCount 5: startAngle 35 and subAngle 17.5 give rays at +35,
    /// +17.5, 0, -17.5 and -35 degrees about the central direction, in that order.
    /// </summary>
    public void UpdateAngles(bool force = false)
    {
        var updateForward = transform.forward;
        if (updateForward != previousFoward | force)
            needUpdate = true;
        previousFoward = updateForward;
        if (needUpdate)
        {
            // Forces an odd count so one ray lies on the central direction: 4 becomes 5, 5 stays
            // 5, 6 becomes 7.
            rayCount = rayCount - rayCount % 2 + 1;
            startAngle = angle / 2;
            subAngle = angle / (rayCount - 1);

            if (rays == null || rayCount != rays.Length)
                rays = new Vector2[rayCount];

            var calculatedAngle = deviationAngle;
            // When the general direction does not point right, the rotation sense is mirrored, so
            // a positive deviation turns a right-pointing and a left-pointing direction toward the
            // same side.
            if (Vector3.Dot(generalDirection, Vector3.right) <= 0)
                calculatedAngle = -deviationAngle;

            var direction = Quaternion.Euler(0, 0, calculatedAngle) * transform.TransformDirection(generalDirection);
            var subIndex = startAngle;
            for (int i = 0; i < rayCount; ++i)
            {
                var calculatedDirection = Quaternion.Euler(0, 0, subIndex) * direction;
                subIndex -= subAngle;
                rays[i] = calculatedDirection;
            }

            needUpdate = false;
        }
    }

    /// <summary>
    /// Sets the deviation from the signed angle between orientation and the transform's right axis,
    /// combined with the current deviation, then forces a rebuild. Example with deviation 0, right
    /// axis (1,0) and orientation 30 degrees above it: Vector2.Angle gives 30, the cross product z
    /// is -0.5, so the signed term is -30 and the new deviation is 30.
    /// </summary>
    public void SetOrientationAngle(Vector2 orientation)
    {
        var direction = transform.TransformVector(Vector2.right);
        deviationAngle = -(Vector2.Angle(orientation, direction) *
                Mathf.Sign(Vector3.Cross(orientation, direction).z) +
                      deviationAngle);
        UpdateAngles(true);
    }
    
    /// <summary>
    /// Stores the clamped signed angle as the deviation and rebuilds at once; the returned value is
    /// negated when root faces exactly left, giving the angle as seen from a mirrored root.
    /// </summary>
    public float LookAt(Vector3 lookAtPosition, Range angleRange)
    {
        var direction = GetAngle(lookAtPosition, angleRange, false);
        deviationAngle = direction;
        UpdateAngles(true);
        if (root.right == Vector3.left)
            direction = -direction;
        return direction;
    }

    /// <summary>
    /// The sign comes from the z of the cross product, positive when the target is counterclockwise
    /// from root's right axis: with that axis at (1,0) and the target straight above, the angle is
    /// +90 before clamping to angleRange.
    /// </summary>
    public float GetAngle(Vector3 lookAtPosition, Range angleRange, bool transformDirection = false)
    {
        var lookAtDir = lookAtPosition - transform.position;
        var forwardDir = root.TransformDirection(Vector2.right);
        var angle = Mathf.Clamp(Vector2.Angle(forwardDir, lookAtDir) *
                   Mathf.Sign(Vector3.Cross(forwardDir, lookAtDir).z), angleRange.MinValue, angleRange.MaxValue);
        if (transformDirection && root.right == Vector3.left)
            angle = -angle;
        return angle;
    }

    public void ResetDeviatonAngle()
    {
        deviationAngle = 0;
        needUpdate = true;
    }

    public void InvertDirection()
    {
        inverted *= -1;
    }

    public void ResetDirection()
    {
        inverted = 1;
    }

    /// <summary>
    /// Returns at the first ray with any hit on the trigger's layers, without tag filtering.
    /// </summary>
    public bool IsDetecting()
    {
        UpdateAngles();
        for (var i = 0; i < rays.Length; i++)
        {
            var ray = rays[i];
            if ((Trigger.IgnoreLayers ? Physics2D.RaycastNonAlloc(Origin.position, ray * inverted, CastCheck, distance)
                     : Physics2D.RaycastNonAlloc(Origin.position, ray * inverted, CastCheck, distance, Trigger.Layers)) >=
                1) return true;
        }

        return false;
    }

    public override HashedArrayList<GameObject> FindGameObjects()
    {
        UpdateAngles();
        Detected.Clear();
        // Detected is cleared once before the loop, so hits from every ray accumulate.
        for (var i = 0; i < rays.Length; i++)
        {
            var ray = rays[i];

            if (CastAll)
            {
                var hitNumber = DetectionHelper.RayCastAll(Detected, Hits, Origin.position, ray * inverted, distance,
                    Trigger.IgnoreLayers,
                    Trigger.Layers,
                    Trigger.IgnoreWithTags,
                    Trigger.WithTags,
                    Trigger.IgnoreWithoutTags,
                    Trigger.WithoutTags,
                    Trigger.WithAllTags,
                    Trigger.WithoutAllTags,
                    Trigger.InvertTagsMatch);
                // Obstacles are checked per ray with lines from the origin, not along the ray
                // direction.
                FilterObstacles(hitNumber, null, Hits, false, Vector3.zero);
            }
            else
            {
                var hasDetected = DetectionHelper.RayCast(Detected, Origin.position, ray * inverted,
                    distance,
                    Trigger.IgnoreLayers,
                    Trigger.Layers,
                    Trigger.IgnoreWithTags,
                    Trigger.WithTags,
                    Trigger.IgnoreWithoutTags,
                    Trigger.WithoutTags,
                    Trigger.WithAllTags,
                    Trigger.WithoutAllTags,
                    Trigger.InvertTagsMatch);
                // Stops at the first ray, counting from the +startAngle edge, whose hit passed the
                // with-tags test, even when the without-tags test kept that hit out of Detected.
                if (hasDetected)
                    break;
            }
        }

        return Detected;
    }
}
