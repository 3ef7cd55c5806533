/*
 * Static 2D physics query helpers shared by the detection components. They cover single and
 * multi-hit raycasts whose hits pass a tag filter into a caller-owned detected set, removal of
 * objects hidden behind obstacle-tagged colliders, slope direction sensing from two downward rays,
 * and distance and range checks against a target. Every method writes into the same static hit
 * buffers and the Covered/NotCovered sets, so results left in CastCheck or DistanceCheck hold only
 * until the next call, and calls must not overlap. The obstacle filters expect to run after a cast
 * that filled the same colliders or hits array with hitNumber entries, and they only ever remove
 * from detected.
 */
using System;
using C5;
using UnityEngine;

public static class DetectionHelper
{
    /// <summary>
    /// Objects with at least one collider whose line of sight reached an obstacle-tagged collider
    /// first; rebuilt on each obstacle filter call.
    /// </summary>
    private static readonly HashedArrayList<GameObject> Covered = new HashedArrayList<GameObject>();
    /// <summary>
    /// Objects with at least one collider whose line of sight first hit something without the
    /// obstacle tags; one such clear sight keeps the object even when another of its colliders is
    /// covered.
    /// </summary>
    private static readonly HashedArrayList<GameObject> NotCovered = new HashedArrayList<GameObject>();
    /// <summary>
    /// Captured once in the static constructor, so RestoreTriggerRaycast returns the setting to its
    /// value at first use of this class, not to whatever it was just before DisableTriggerRaycast.
    /// </summary>
    private static readonly bool QueriesHitTriggers;
    /// <summary>
    /// Single-slot buffer: casts that use it report at most one hit.
    /// </summary>
    public static readonly RaycastHit2D[] CastCheck = new RaycastHit2D[1];
    /// <summary>
    /// Ten slots; GetObjectDistanceFromDirection cannot see a target lying beyond the tenth hit
    /// along its ray.
    /// </summary>
    public static readonly RaycastHit2D[] DistanceCheck = new RaycastHit2D[10];
    /// <summary>
    /// Two slots each, so DetectSlopes can fall back to the second ground hit when the capsule
    /// ignores collision with the first.
    /// </summary>
    private static readonly RaycastHit2D[] FrontDetector = new RaycastHit2D[2];
    private static readonly RaycastHit2D[] BackDetector = new RaycastHit2D[2];

    static DetectionHelper()
    {
        QueriesHitTriggers = Physics2D.queriesHitTriggers;
    }

    /// <summary>
    /// Pair with RestoreTriggerRaycast around a query so trigger colliders neither block nor count
    /// as hits.
    /// </summary>
    public static void DisableTriggerRaycast()
    {
        Physics2D.queriesHitTriggers = false;
    }

    public static void RestoreTriggerRaycast()
    {
        Physics2D.queriesHitTriggers = QueriesHitTriggers;
    }

    /// <summary>
    /// Entry i is read from colliders when that array is given, otherwise from hits[i].collider.
    /// For each entry, a linecast from origin to the closest point on the collider's bounds finds
    /// what lies first on the way; a collider whose linecast hits nothing adds to neither set. An
    /// object is removed from detected only if it is covered and has no clear collider, so an
    /// object with one collider behind a tagged wall and another in plain view stays.
    /// </summary>
    public static void FilterObstaclesFromOrigin(Vector3 origin, int hitNumber, LayerMask obtsaclesLayers,
        Tag obtsaclesTags, Collider2D[] colliders, RaycastHit2D[] hits, HashedArrayList<GameObject> detected)
    {
        Covered.Clear();
        NotCovered.Clear();

        for (var i = 0; i < hitNumber; ++i)
        {
            var collider = colliders != null ? colliders[i] : hits[i].collider;
            // Uses the bounds box, so the line ends at the box point nearest origin rather than on
            // the collider's exact outline.
            var closestPoint = GetClosetPointOnCollider(origin, collider);
            var someHit = Physics2D.LinecastNonAlloc(origin, closestPoint, CastCheck, obtsaclesLayers) > 0;
            if (someHit)
            {
                var castCollider = CastCheck[0].collider;
                if (castCollider != null && castCollider.HasAnyTags(obtsaclesTags))
                    Covered.Add(collider.gameObject);
                else
                    NotCovered.Add(collider.gameObject);
            }
        }

        // Second pass after both sets are complete, so each object's verdict accounts for all of
        // its colliders in the list.
        for (var i = 0; i < hitNumber; ++i)
        {
            var go = colliders != null ? colliders[i].gameObject : hits[i].collider.gameObject;
            if (Covered.Contains(go) && !NotCovered.Contains(go))
                detected.Remove(go);
        }
    }

    /// <summary>
    /// Same covered/clear rule as FilterObstaclesFromOrigin, but each check casts along the fixed
    /// direction instead of toward the collider, with a length taken from the distance to the
    /// collider's transform position.
    /// </summary>
    public static void FilterObstaclesWithDirection(Vector3 origin,
        Vector3 direction, int hitNumber, LayerMask obtsaclesLayers,
        Tag obtsaclesTags, Collider2D[] colliders,
        RaycastHit2D[] hits, HashedArrayList<GameObject> detected)
    {
        Covered.Clear();
        NotCovered.Clear();

        for (var i = 0; i < hitNumber; ++i)
        {
            var collider = colliders != null ? colliders[i] : hits[i].collider;
            var distance = Vector3.Distance(collider.transform.position, origin);
            // The cast is shortened by 0.75 so the object's own collider around its position is
            // less likely to be the first hit: at distance 3 the ray is 2.25 long, while at 0.5 it
            // stays 0.5.
            var someHit = Physics2D.RaycastNonAlloc(origin, direction,
                              CastCheck, distance > 0.75f ? distance - 0.75f : distance,
                              obtsaclesLayers) > 0;
            if (someHit)
            {
                var castCollider = CastCheck[0].collider;
                if (castCollider != null && castCollider.HasAnyTags(obtsaclesTags))
                    Covered.Add(collider.gameObject);
                else
                    NotCovered.Add(collider.gameObject);
            }
        }

        for (var i = 0; i < hitNumber; ++i)
        {
            var go = colliders != null ? colliders[i].gameObject : hits[i].collider.gameObject;
            if (Covered.Contains(go) && !NotCovered.Contains(go))
                detected.Remove(go);
        }
    }

    /// <summary>
    /// The object is added only when both tests pass, but the return value is the with-tags result
    /// alone, so true can come back for an object the without-tags test kept out. Example with
    /// without-tags A and B: under withoutAllTags an object tagged only A passes, since it lacks B;
    /// under any-match it fails.
    /// </summary>
    public static bool FilterTags(GameObject go, HashedArrayList<GameObject> detected,
        bool ignoreWithTags,
        Tag detectedWithTags, bool ignoreWithoutTags, Tag detectedWithoutTags,
        bool withAllTags, bool withoutAllTags, bool invertTagsMatch)
    {
        var hasWithTags = ignoreWithTags ||
                          (withAllTags ? go.HasAllTags(detectedWithTags) : go.HasAnyTags(detectedWithTags));
        var hasWithoutTags = ignoreWithoutTags || (withoutAllTags
                                 ? !go.HasAllTags(detectedWithoutTags)
                                 : !go.HasAnyTags(detectedWithoutTags));

        if (hasWithTags && hasWithoutTags)
            detected.Add(go);

        return hasWithTags;
    }

    /// <summary>
    /// Casts into the one-slot CastCheck, so only one hit is tag tested; returns false when nothing
    /// is hit or the hit has no collider, otherwise the FilterTags result.
    /// </summary>
    public static bool RayCast(HashedArrayList<GameObject> detected, Vector3 origin,
        Vector3 direction,
        float distance,
        bool ignoreLayers, LayerMask detectedLayers,
        bool ignoreWithTags, Tag detectedWithTags, bool ignoreWithoutTags, Tag detectedWithoutTags,
        bool withAllTags, bool withoutAllTags, bool invertTagsMatch)
    {
        var hitNumber = ignoreLayers
            ? Physics2D.RaycastNonAlloc(origin, direction, CastCheck, distance)
            : Physics2D.RaycastNonAlloc(origin, direction, CastCheck, distance, detectedLayers);
        if (hitNumber > 0)
        {
            var collider = CastCheck[0].collider;
            if (collider != null)
                return FilterTags(collider.gameObject, detected, ignoreWithTags, detectedWithTags, ignoreWithoutTags,
                    detectedWithoutTags, withAllTags, withoutAllTags, invertTagsMatch);
        }
        return false;
    }

    /// <summary>
    /// Returns the raw hit count, capped by hits.Length, not the number that passed the tag filter;
    /// callers hand this count on to the obstacle filters.
    /// </summary>
    public static int RayCastAll(HashedArrayList<GameObject> detected, RaycastHit2D[] hits, Vector3 origin,
        Vector3 direction,
        float distance,
        bool ignoreLayers, LayerMask detectedLayers,
        bool ignoreWithTags, Tag detectedWithTags, bool ignoreWithoutTags, Tag detectedWithoutTags,
        bool withAllTags, bool withoutAllTags, bool invertTagsMatch)
    {
        var hitNumber = ignoreLayers
            ? Physics2D.RaycastNonAlloc(origin, direction, hits, distance)
            : Physics2D.RaycastNonAlloc(origin, direction, hits, distance, detectedLayers);
        for (int i = 0; i < hitNumber; ++i)
            FilterTags(hits[i].collider.gameObject, detected, ignoreWithTags, detectedWithTags, ignoreWithoutTags,
                detectedWithoutTags, withAllTags, withoutAllTags, invertTagsMatch);
        return hitNumber;
    }

    /// <summary>
    /// Casts two rays 0.5 units down from origin + frontOffset and origin - backOffset against
    /// groundLayers, and writes a movement direction built from the ground normals crossed with
    /// forward. Returns false when the front ray finds no ground but the back one does, or when an
    /// exception is logged. It returns true when both rays hit, when only the front one hits, or
    /// when neither hits, and direction is written only when both hit.
    /// </summary>
    public static bool DetectSlopes(Vector3 forward, Vector2 origin, MoveSpeed speed, Vector2 frontOffset,
        Vector2 backOffset,
        LayerMask groundLayers, CapsuleCollider2D capsule, ref Vector2 direction)
    {
        try
        {
            var frontHitNumber = Physics2D.RaycastNonAlloc(origin + frontOffset, Vector3.down, FrontDetector, .5f,
                                     groundLayers);
            var backHitNumber = Physics2D.RaycastNonAlloc(origin - backOffset, Vector3.down, BackDetector, .5f,
                                    groundLayers);
            if (frontHitNumber >= 1 && backHitNumber >= 1)
            {
                var frontHitInfo = FrontDetector[0];
                var backHitInfo = BackDetector[0];

                // A first hit the capsule is set to ignore is replaced by the second buffered hit.
                if (Physics2D.GetIgnoreCollision(capsule, frontHitInfo.collider))
                    frontHitInfo = FrontDetector[1];
                if (Physics2D.GetIgnoreCollision(capsule, backHitInfo.collider))
                    backHitInfo = BackDetector[1];

                Vector2 normalFrontDirXForward = Vector3.Cross(frontHitInfo.normal, forward);
                Vector2 normalBackDirXForward = Vector3.Cross(backHitInfo.normal, forward);

                // Different layers under the two points: the higher point and whether the front
                // surface is exactly flat decide which normal to follow, with walking speed
                // preferring the back surface in two of the four cases.
                if (frontHitInfo.transform.gameObject.layer !=
                    backHitInfo.transform.gameObject.layer)
                {
                    if (frontHitInfo.point.y > backHitInfo.point.y)
                    {
                        if (frontHitInfo.normal == Vector2.up)
                            direction = speed == MoveSpeed.Walk ? normalBackDirXForward : normalFrontDirXForward;
                        else
                            direction = normalFrontDirXForward;
                    }
                    else
                    {
                        if (frontHitInfo.normal == Vector2.up)
                            direction = normalBackDirXForward;
                        else
                            direction = speed == MoveSpeed.Walk ? normalBackDirXForward : normalFrontDirXForward;
                    }
                }
                else
                {
                    // Same layer: near-perpendicular normals (absolute dot below 0.0001) are
                    // averaged into one normalized direction; otherwise the front surface wins.
                    if (Math.Abs(Vector3.Dot(frontHitInfo.normal, backHitInfo.normal)) < 0.0001f)
                        direction = (normalBackDirXForward + normalFrontDirXForward).normalized;
                    else
                        direction = normalFrontDirXForward;
                }
            }
            else if (frontHitNumber == 0 && backHitNumber >= 1)
            {
                return false;
            }

            return true;
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("Exception while detecting slopes, source: {0}, message: {1}",
                e.Source, e.Message);
        }

        return false;
    }

    /// <summary>
    /// Trigger hits are off only for the duration of the cast. The target's own layer is added to
    /// blockingMask so the ray can reach it. Returns the distance of the first buffered hit on the
    /// target's transform, or float.MaxValue if none of the buffered hits is on it.
    /// </summary>
    public static float GetObjectDistanceFromDirection(Vector3 origin, Transform target, Vector3 direction,
        LayerMask blockingMask)
    {
        DisableTriggerRaycast();
        blockingMask = blockingMask.AddLayer(target.gameObject.layer);
        var hitNumber = Physics2D.RaycastNonAlloc(origin, direction, DistanceCheck, float.MaxValue, blockingMask);
        RestoreTriggerRaycast();
        for (int i = 0; i < hitNumber; ++i)
        {
            var hit = DistanceCheck[i];
            if (hit.transform == target)
                return hit.distance;
        }

        return float.MaxValue;
    }

    /// <summary>
    /// Returns float.MaxValue for a null target. With a usable collider it measures to the closest
    /// bounds point, or to the position when useClosestPoint is false, and returns float.MaxValue
    /// if a linecast with a positive blockingMask hits anything on the way. Without a collider, or
    /// with ignoreCollider, it measures straight to target.position with no blocking check.
    /// </summary>
    public static float GetObjectDistance(Vector3 origin, Transform target,
        LayerMask blockingMask, bool ignoreCollider = false, bool useClosestPoint = true)
    {
        var distance = float.MaxValue;
        if (target != null)
        {
            target.GetComponent(out Collider2D collider);
            if (!ignoreCollider && collider != null)
            {
                var targetLocation = target.position;
                if (useClosestPoint)
                    targetLocation = GetClosetPointOnCollider(origin, collider);

                if (blockingMask > 0 &&
                    Physics2D.LinecastNonAlloc(origin, targetLocation, DistanceCheck, blockingMask) > 0)
                    distance = float.MaxValue;
                else
                    distance = Vector3.Distance(targetLocation, origin);
            }
            else
                distance = Vector3.Distance(target.position, origin);
        }

        return distance;
    }

    public static float GetObjectDistance(Vector3 origin, Transform target,
        bool ignoreCollider = false, bool useClosestPoint = true)
    {
        // -1 converts to a LayerMask whose value is not positive, so the blocking linecast is
        // skipped.
        return GetObjectDistance(origin, target, -1, ignoreCollider, useClosestPoint);
    }

    /// <summary>
    /// A blocked target reports float.MaxValue, so it counts as out of range for any smaller range.
    /// </summary>
    public static bool ObjectInRange(Vector3 origin, Transform target, float range,
        LayerMask blockingMask, bool ignoreCollider = false, bool useClosestPoint = true)
    {
        return GetObjectDistance(origin, target, blockingMask, ignoreCollider, useClosestPoint) <= range;
    }

    public static bool ObjectInRange(Vector3 origin, Transform target, float range, bool ignoreCollider = false, bool useClosestPoint = true)
    {
        return GetObjectDistance(origin, target, ignoreCollider, useClosestPoint) <= range;
    }

    /// <summary>
    /// For an origin inside the bounds, Bounds.ClosestPoint returns the origin itself, giving a
    /// distance of zero.
    /// </summary>
    public static Vector3 GetClosetPointOnCollider(Vector3 origin, Collider2D collider)
    {
        return collider.bounds.ClosestPoint(origin);
    }
}
