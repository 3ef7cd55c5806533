/*
 * Predicts a projectile's flight path, draws it as a Vectrosity line, and marks where the path
 * would be stopped. Draw samples Equation at timeStep intervals into the line's points. It casts
 * each segment against layer with the cast that matches shape, and cuts the path at the first
 * blocking hit. For capsules it also box-casts every usable entry of Sizes and places pooled icons
 * where each size would collide. Per-frame hit state lives in fields that Draw clears when it
 * finishes, while capsuleHitIndicator, set by the icon pass, tints the next Draw. OnSpawned must
 * run before Draw so the line exists, and OnDespawned returns the pooled icons and velocity
 * marker.
 */
using UnityEngine;
using Vectrosity;
using System;
using Rotorz.Tile;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class ProjectilePreview : BaseComponent
{
    // Tweak availability

    [SerializeField]
    float colorLerpFactor = 2;
    [SerializeField]
    int maxWidth = 3;
    [SerializeField]
    int maxLength = 100;
    [SerializeField]
    float timeShift = 0.2f;
    [SerializeField]
    float timeStep = 0.1f;
    [SerializeField]
    ProjectileShape shape;
    [SerializeField]
    float radius;
    [SerializeField]
    LayerMask layer;
    [SerializeField]
    LayerMask ignoreVelocityLayer;
    [SerializeField]
    [BitMask(typeof(Tag))]
    Tag ignoreWithTags;
    [SerializeField]
    [SortingLayer]
    string drawLayer;
    [SerializeField]
    Color32 startColor;
    [SerializeField]
    Color32 invalidColor;
    [SerializeField]
    Color32 invalidEndColor;
    [SerializeField]
    Color32 endColor;
    [SerializeField]
    Color32 color;
    [SerializeField]
    Transform iconPrefab;
    [SerializeField]
    Transform velocityPrefab;
    [SerializeField]
    bool previewVelocity;
    [SerializeField]
    Sprite[] icons;
    [SerializeField]
    AnimationCurve velocityIconsFade;

    /// <summary>
    /// Box sizes for the capsule casts; the same index selects the sprite in icons and the slot in
    /// visibleIcons.
    /// </summary>
    public Vector2[] Sizes;
    /// <summary>
    /// Per-index vertical speeds; index i's velocity icon shows once |vy| reaches Velocities[i] -
    /// 1.
    /// </summary>
    public float[] Velocities;
    [NonSerialized]
    public HashSet<int> UseableIconIndex = new HashSet<int>();
    public Projectile2DEquation Equation;

    // Active availability

    private ProjectileVelocityPreview velocityPreview;
    private VectorLine line;
    private Image[] visibleIcons;
    /// <summary>
    /// Index of the last drawn point, or maxLength when nothing blocked the path.
    /// </summary>
    private int end;
    /// <summary>
    /// Blocking hit from the latest IsAllowed call, or a default value when that call hit nothing.
    /// </summary>
    private RaycastHit2D rayHit;
    /// <summary>
    /// First box-cast hit for each Sizes index during the current Draw; cleared at the end of Draw
    /// and in OnSpawned.
    /// </summary>
    private readonly Dictionary<int, RaycastHit2D> capsuleHits = new Dictionary<int, RaycastHit2D>();
    // Flags
    private bool sphereHit;
    private bool capsuleHit;
    /// <summary>
    /// True while any capsule icon is enabled; Draw reads it before the icons are refreshed, so its
    /// colors follow the previous frame's icons.
    /// </summary>
    private bool capsuleHitIndicator;
    private int capsuleHitCount;

    /// <summary>
    /// Single-entry buffers, so the NonAlloc casts keep only the first hit.
    /// </summary>
    public static readonly RaycastHit2D[] CapsuleCastCheck = new RaycastHit2D[1];
    public static readonly RaycastHit2D[] VelocityCheck = new RaycastHit2D[1];

    protected override void OnAwake()
    {
        // Destroy lines from scene to take in account Camera dropping by scene
        SceneLoader.OnLoadScene += DestroyLine;
    }

    void DestroyLine()
    {
        // Afterwards the line == null check in OnSpawned decides whether a new line is built.
        VectorLine.Destroy(ref line);
    }

    protected void OnSpawned()
    {
        // Camera and sorting layer are set on every spawn because the main camera can change
        // between scenes.
        VectorLine.SetCamera3D(ComponentSingleton<CameraManager>.Instance.MainCamera);
        VectorLine.canvas.sortingLayerName = drawLayer;

        if (line == null)
        {
            // Built once with maxLength points and reused on later spawns.
            line = VectorLine.SetLine(Color.white, new Vector3[maxLength]);
        }

        line.smoothColor = true;
        line.smoothWidth = true;
        line.color = color;
        line.joins = Joins.Fill;
        line.SetWidth(2);
        // Drops capsule hit state left over from before this spawn.
        capsuleHit = false;
        capsuleHits.Clear();
    }

    public void OnDrawGizmos()
    {
        // line is null before OnSpawned and after DestroyLine; the exception this causes is caught
        // and logged.
        try
        {
            if (line.active)
            {
                // Direction Points Draw
                for (int i = 0; i <= end; i++)
                {
                    // The last drawn point is shown red.
                    Gizmos.color = i != end ? Color.green : Color.red;
                    Vector3 pos = line.points3[i];

                    Gizmos.DrawSphere(pos, 0.1f);

                    if (i < end)
                    {
                        Vector3 nextPos = line.points3[i + 1];
                        Gizmos.DrawLine(pos, nextPos);
                    }
                }

                if (sphereHit)
                {
                    Gizmos.color = Color.yellow;
                    Gizmos.DrawWireSphere(DetectionHelper.CastCheck[0].centroid, radius);
                }

                if (capsuleHit)
                {
                    foreach (var hit in capsuleHits)
                    {
                        Gizmos.color = Color.yellow;
                        Gizmos.DrawWireCube(hit.Value.centroid, Sizes[hit.Key]);
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public void Draw()
    {
        // Activated before the pause check, so while paused the line stays visible with its
        // previous points.
        line.active = true;

        if (GameManager.Instance.Paused)
        {
            return;
        }

        var time = 0f;

        end = maxLength;

        // Paired with RestoreTriggerRaycast near the end; ShowVelocityPreview restores and then
        // disables this setting around its own cast.
        DetectionHelper.DisableTriggerRaycast();

        for (int i = 0; i < maxLength; i++)
        {
            line.points3[i] = Equation.GetCoord(time + timeShift);
            // capsuleHitIndicator still holds the value from the previous frame's icon pass.
            Color32 clr = capsuleHitIndicator ? invalidColor : color;
            line.SetColor(Color32.Lerp(startColor, clr, time / (maxLength * timeStep) * colorLerpFactor), i);
            line.SetWidth(Mathf.Min(i + 0.5f, maxWidth), i);

            // Casting starts with the segment from point 1 to point 2, so the segment from point 0
            // to point 1 is never tested.
            if (i > 1)
            {
                var prevPos = line.points3[i - 1];
                var pos = line.points3[i];
                var dir = (pos - prevPos).normalized;
                var dist = Vector2.Distance(prevPos, pos);

                // If capsule collider
                CheckCapsuleCollision(prevPos, dir, dist);

                // Velocity range check
                if (!IsAllowed(prevPos, pos, dir, dist))
                {
                    // Replace points for hit position
                    switch (shape)
                    {
                        case ProjectileShape.Line:
                        case ProjectileShape.Capsule:
                            // The cut point is moved onto the contact so the line ends at the
                            // surface.
                            line.points3[i] = rayHit.point;
                            break;

                        case ProjectileShape.Sphere:
                            // For spheres the line ends at the circle's center at contact instead.
                            line.points3[i] = DetectionHelper.CastCheck[0].centroid;
                            break;
                    }

                    // Show velocityPreview if enabled
                    ShowVelocityPreview(time);

                    // Save end value for drawing optimization
                    end = i;
                    // Points after i keep stale positions, but drawEnd limits drawing to index
                    // end.
                    break;
                }
            }

            time += timeStep;
        }

        // An unblocked path has no landing surface, so the velocity marker is hidden.
        if (end == maxLength && velocityPreview != null)
        {
            velocityPreview.gameObject.SetActive(false);
        }

        // Diminution Tail
        var startShade = (int)Mathf.Max(end - end * 0.2f, 0);
        var startlineClr = capsuleHitIndicator ? invalidColor : line.lineColors[startShade];
        var endlineClr = capsuleHitIndicator ? invalidEndColor : endColor;

        time = 0f;

        for (int i = startShade; i < end; i++)
        {
            // With startShade 80 and end 100 the divisor is 19, so index 80 gets t 0 and index 99
            // gets t 1 (full end color).
            var clr = Color32.Lerp(startlineClr, endlineClr, time / (end - 1 - startShade));
            line.SetColor(clr, i);
            time++;
        }

        // Draw line
        line.drawStart = 0;
        line.drawEnd = end;
        line.Draw3D();

        // Apply effects to capsule icon if colliding
        DrawCaspuleProjectileCollision();

        // Revert collider interaction
        DetectionHelper.RestoreTriggerRaycast();

        // Reset flags
        capsuleHit = false;
        // Hit state is per frame; the next Draw starts clean.
        capsuleHits.Clear();
    }

    /// <summary>
    /// Calculate if coordinate is on a forbidden zone.
    /// </summary>
    /// <param name="startPoint">Current coordinate</param>
    /// <param name="endPoint">Next coordinate</param>
    /// <param name="direction">Ray Direction</param>
    /// <param name="distance">Distance from last point</param>
    private bool IsAllowed(Vector3 startPoint, Vector3 endPoint, Vector2 direction, float distance)
    {
        // Reset on every call so the gizmo circle reflects only the latest segment.
        sphereHit = false;

        switch (shape)
        {
            case ProjectileShape.Line:
            case ProjectileShape.Capsule:
                if (Physics2D.RaycastNonAlloc(startPoint, direction, DetectionHelper.CastCheck, distance, layer) > 0)
                {
                    // The filter decides whether the hit really blocks; it returns true (allowed)
                    // for hits it ignores.
                    return FilterRayProjectileCollision(DetectionHelper.CastCheck[0], startPoint);
                }
                break;

            case ProjectileShape.Sphere:
                if (Physics2D.CircleCastNonAlloc(startPoint, radius, direction, DetectionHelper.CastCheck, distance, layer) > 0)
                {
                    sphereHit = true;
                    return FilterSphereProjectileCollision(DetectionHelper.CastCheck[0], startPoint, endPoint);
                }
                break;

            default:
                break;
        }

        // Clears the previous blocking hit when this segment hit nothing.
        rayHit = new RaycastHit2D();

        return true;
    }

    /// <summary>
    /// Preview velocities marks if collision is available
    /// </summary>
    /// <param name="time">Time.time for velocity Equation</param>
    private void ShowVelocityPreview(float time)
    {
        if (!previewVelocity)
        {
            return;
        }

        var hit = DetectionHelper.CastCheck[0];
        bool displayed = false;

        // Trigger raycasting is restored for this one cast and disabled again at the end, matching
        // the state Draw expects.
        DetectionHelper.RestoreTriggerRaycast();

        // The marker needs no ignoreVelocityLayer collider just off the surface and a surface
        // facing up, i.e. a normal within 60 degrees of vertical (dot > 0.5).
        if (Physics2D.RaycastNonAlloc(hit.point, hit.normal, VelocityCheck, 0.1f, ignoreVelocityLayer) <= 0 && Vector2.Dot(hit.normal, Vector2.up) > .5f)
        {
            var velocityY = Math.Abs(Equation.GetVelocity(time).y);

            for (int i = 0; i < Velocities.Length; i++)
            {
                if (!UseableIconIndex.Contains(i))
                {
                    if (velocityPreview != null)
                    {
                        velocityPreview.SetIconVisible(i, false);
                    }

                    continue;
                }

                // E.g. Velocities[i] = 10 gives threshold 9; a |vy| of 9.5 shows the icon with
                // fade curve value at 0.5.
                var vy = Velocities[i] - 1;

                if (velocityY >= vy)
                {
                    if (velocityPreview == null)
                    {
                        // Spawned on first use under the world-space HUD canvas and reused until
                        // OnDespawned.
                        velocityPreview = ComponentSingleton<GamePoolManager>.Instance.Spawn(velocityPrefab, ComponentSingleton<GameHud>.Instance.WorldSpaceCanvas.transform, default(Vector3), default(Quaternion), true, true).GetComponent<ProjectileVelocityPreview>();
                        velocityPreview.transform.localScale = Vector3.one;
                    }

                    velocityPreview.gameObject.SetActive(true);
                    velocityPreview.transform.position = hit.point;
                    velocityPreview.SetIconVisible(i, true, velocityIconsFade.Evaluate(velocityY - vy));
                    displayed = true;
                }
                else if (velocityPreview != null)
                {
                    velocityPreview.SetIconVisible(i, false);
                }
            }
        }

        // Hidden when no usable index reached its threshold or the surface failed the checks.
        if (!displayed && velocityPreview != null)
        {
            velocityPreview.gameObject.SetActive(false);
        }

        DetectionHelper.DisableTriggerRaycast();
    }

    /// <summary>
    /// Record a box cast hit along the segment for each usable size that was not hit yet
    /// </summary>
    /// <param name="startPoint">Start position of raycasting</param>
    /// <param name="dir">Ray direction</param>
    /// <param name="dist">Raycast distance</param>
    private void CheckCapsuleCollision(Vector3 startPoint, Vector3 dir, float dist)
    {
        if (shape == ProjectileShape.Capsule)
        {
            //Check size preview colliders and continue capsule checks for each one if they are available
            for (int i = 0; i < Sizes.Length; i++)
            {
                if (!UseableIconIndex.Contains(i))
                {
                    continue;
                }

                // Only the first hit along the path is kept for each size.
                if (capsuleHits.ContainsKey(i))
                {
                    continue;
                }

                if (FilterCapsuleProjectileCollision(startPoint, dir, dist, Sizes[i]))
                {
                    capsuleHit = true;
                    capsuleHits.Add(i, CapsuleCastCheck[0]);
                }
            }
        }
    }

    /// <summary>
    /// Plots icon in front of capsule collider
    /// </summary>
    private void DrawCaspuleProjectileCollision()
    {
        if (capsuleHit)
        {
            if (visibleIcons != null)
            {
                // Icons for sizes that had no hit this frame are hidden.
                for (int i = 0; i < visibleIcons.Length; i++)
                {
                    if (!capsuleHits.ContainsKey(i))
                    {
                        HideHitIcon(i);
                    }
                }
            }

            foreach (var hit in capsuleHits)
            {
                bool failure = true;
                RaycastHit2D h = hit.Value;
                // The normal's dot with up classifies the surface: -1 to -0.7071 is a ceiling,
                // between ±0.7071 a wall, and above that a floor.
                var dot = Vector2.Dot(h.normal, Vector2.up);

                // Ceilling collision
                if (dot >= -1 && dot <= -0.7071f)
                {
                    Vector2 p = new Vector2(h.centroid.x, h.point.y);

                    // A ceiling icon appears only if the box center is at or above the point
                    // DetectionHelper.CastCheck[0] holds from the path casts.
                    if (h.centroid.y >= DetectionHelper.CastCheck[0].point.y)
                    {
                        ShowCapsuleHitIcon(p, hit.Key);
                        failure = false;
                        continue;
                    }
                }
                // Wall collision
                else if (dot > -0.7071f && dot < 0.7071f)
                {
                    // The wall icon takes x from the contact and y from the box center, then snaps
                    // to the collider's bounds; it is skipped if that point lies within 0.1 units
                    // of the path's hit.
                    Vector2 p = new Vector2(h.point.x, h.centroid.y);

                    if (Math.Abs(p.x - DetectionHelper.CastCheck[0].point.x) > 0.1f)
                    {
                        var point = h.collider.bounds.ClosestPoint(p);

                        if (Math.Abs(point.y - DetectionHelper.CastCheck[0].point.y) > 0.1f)
                        {
                            ShowCapsuleHitIcon(point, hit.Key);
                            failure = false;
                            continue;
                        }
                    }
                }

                // Floors and rejected ceiling or wall hits reach this point and hide their icon.
                if (failure)
                {
                    HideHitIcon(hit.Key);
                }
            }
        }
        else if (visibleIcons != null)
        {
            for (int i = 0; i < visibleIcons.Length; i++)
            {
                HideHitIcon(i);
            }
        }
    }

    /// <summary>
    /// Set icon for capsule collider when it is out of projectile's reach
    /// </summary>
    /// <param name="position">World position in screen space space tranform</param>
    /// <param name="spriteIndex">Size of Icon Values</param>
    private void ShowCapsuleHitIcon(Vector2 position, int spriteIndex)
    {
        if (visibleIcons == null)
        {
            // Allocated on first use with one slot per entry in Sizes.
            visibleIcons = new Image[Sizes.Length];
        }

        if (visibleIcons[spriteIndex] == null)
        {
            // A pooled icon is spawned once per index and then reused.
            visibleIcons[spriteIndex] = ComponentSingleton<GamePoolManager>.Instance.Spawn(iconPrefab, ComponentSingleton<GameHud>.Instance.WorldSpaceCanvas.transform, default(Vector3), default(Quaternion), true, true).GetComponent<Image>();
        }

        Image visibleIcon = visibleIcons[spriteIndex];
        visibleIcon.enabled = true;
        visibleIcon.transform.position = position;
        visibleIcon.transform.localScale = Vector3.one;
        visibleIcon.sprite = icons[spriteIndex];
        // Drives the invalid colors on the next Draw.
        capsuleHitIndicator = true;
    }

    /// <summary>
    /// Clear giveng index reference in image list
    /// </summary>
    /// <param name="spriteIndex">Int reference in visible icons</param>
    private void HideHitIcon(int spriteIndex)
    {
        // Recomputed from scratch: stays true only if some other icon is still enabled.
        capsuleHitIndicator = false;

        if (visibleIcons != null)
        {
            if (visibleIcons[spriteIndex] != null)
            {
                visibleIcons[spriteIndex].enabled = false;
            }

            for (int i = 0; i < visibleIcons.Length; i++)
            {
                var img = visibleIcons[i];

                if (img != null)
                {
                    if (img.enabled)
                    {
                        capsuleHitIndicator = true;
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Raycast a size to check for hit in capsule on a giveng size
    /// </summary>
    /// <param name="startPoint">Start position of raycasting</param>
    /// <param name="dir">Ray direction</param>
    /// <param name="dist">Raycast distance</param>
    private bool FilterCapsuleProjectileCollision(Vector3 startPoint, Vector3 dir, float dist, Vector2 size)
    {
        // The box is raised by half its height, so its bottom edge rides on the path.
        capsuleHitCount = Physics2D.BoxCastNonAlloc(startPoint + new Vector3(0, size.y / 2), size, 0, dir, CapsuleCastCheck, dist, layer);
        if (capsuleHitCount > 0)
        {
            RaycastHit2D hit = CapsuleCastCheck[0];
            if (!hit.collider.HasAnyTags(ignoreWithTags))
            {
                if (hit.collider.usedByEffector)
                {
                    var platformEffector = hit.collider.GetComponent<PlatformEffector2D>();

                    // One-way platforms never count as capsule hits, whatever the direction of
                    // travel.
                    if (platformEffector != null && platformEffector.useOneWay)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        return false;
    }

    private bool FilterRayProjectileCollision(RaycastHit2D hit, Vector3 startPoint)
    {
        if (!hit.collider.HasAnyTags(ignoreWithTags))
        {
            if (hit.collider.usedByEffector)
            {
                var platformEffector = hit.collider.GetComponent<PlatformEffector2D>();

                // A one-way platform lets the path through when the segment starts at or below the
                // contact height.
                if (platformEffector != null && platformEffector.useOneWay && startPoint.y <= hit.point.y)
                {
                    return true;
                }
            }
            // Stored so Draw can move the cut point onto this contact.
            rayHit = hit;
            return false;
        }
        return true;
    }

    private bool FilterSphereProjectileCollision(RaycastHit2D hit, Vector3 startPoint, Vector3 endPoint)
    {
        if (!hit.collider.HasAnyTags(ignoreWithTags))
        {
            if (hit.collider.usedByEffector)
            {
                var platformEffector = hit.collider.GetComponent<PlatformEffector2D>();

                if (platformEffector != null && platformEffector.useOneWay)
                {
                    // The sphere also passes a one-way platform when the segment's start is below
                    // its end plus radius, i.e. it is not descending by at least radius.
                    if (startPoint.y < endPoint.y + radius || startPoint.y <= hit.point.y)
                    {
                        return true;
                    }
                }
            }
            rayHit = hit;
            return false;
        }
        return true;
    }

    public void Hide()
    {
        if (line != null)
        {
            line.active = false;
        }

        // Returns this preview to the pool; the pooled icons are released in OnDespawned.
        ComponentSingleton<GamePoolManager>.Instance.Despawn(transform);
    }

    private void OnDespawned()
    {
        if (line != null)
        {
            line.active = false;
        }

        if (visibleIcons != null)
        {
            for (int i = 0; i < visibleIcons.Length; i++)
            {
                var img = visibleIcons[i];
                if (img != null)
                {
                    ComponentSingleton<GamePoolManager>.Instance.Despawn(img.transform);
                    // Cleared so the next spawn creates fresh icons.
                    visibleIcons[i] = null;
                }
            }
        }

        if (velocityPreview != null)
        {
            ComponentSingleton<GamePoolManager>.Instance.Despawn(velocityPreview.transform);
            // Cleared so ShowVelocityPreview spawns a new marker next time.
            velocityPreview = null;
        }
    }

    public void OnDestroy()
    {
        // Removes the handler that OnAwake added.
        SceneLoader.OnLoadScene -= DestroyLine;
    }
}
