/*
 * Runs an explosion through its trigger: it pushes and damages detected objects, scaled by
 * distance falloff curves, erases destructible tiles that no indestructible tile shields, and can
 * spawn fragment sub-explosions. StartExplosion or OnCollide start the trigger, and the overridden
 * trigger hooks do the work. In Continuous mode, pushed objects are collected into two lists.
 * FixedUpdate pushes them every physics step until Update sees the timer complete and stops the
 * repeating trigger. During a tile pass, erased indices go into a static list; their neighbours
 * are retagged when OnEffectAppliedOnTiles ends the pass.
 */
using C5;
using DG.Tweening;
using Rotorz.Tile;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class ExplosionEffect : TriggerEffect
{
    /// <summary>
    /// Fragments spawned by ExplodeFrag configure this object's body and collider either to be
    /// thrown or to stay in place; OnCollide freezes it on impact.
    /// </summary>
    [SerializeField]
    private PhysicObject physicObject;
    public PhysicObject PhysicObject { get { return this.physicObject; } }

    public float Damage;
    public DamageType DamageType;
    public float Force;
    /// <summary>
    /// Looked up by GetForce with a single-bit layer mask built from the target's layer.
    /// </summary>
    public ForceMultipliers ForceMultipliers;
    public ForceMode2D ForceMode;
    public ExplosionType Type;
    public ExplosionAsset FragSubExplosion;
    public FragSettings[] FragSettings;
    public float Duration;
    public bool CustomForceDirection;
    public Vector3 ForceDirection;
    public bool TransformForceDirection;
    /// <summary>
    /// Both curves are sampled with the normalized distance from GetMultipliers, from 0 at the
    /// detection origin to 1 at the edge of the range.
    /// </summary>
    public AnimationCurve DamageDistanceFallof;
    public AnimationCurve ForceDistanceFallof;
    [FormerlySerializedAs("CameraShake")]
    public bool ShakeCamera = true;
    public ShakeParams ShakeParams;
    [BitMask(typeof(Tag))]
    public Tag ApplyDamageOn;
    [BitMask(typeof(Tag))]
    public Tag ApplyForceOn;

    [FormerlySerializedAs("SpawnObjectOnExplode")]
    public bool SpawnEffectOnExplode;
    public VisualEffect EffectToSpawn;

    /// <summary>
    /// True between tile passes, so the first OnApplyOnTile of a pass caches the tile system and
    /// opens bulk editing; OnEffectAppliedOnTiles sets it back.
    /// </summary>
    private bool firstTile = true;
    private TileSystem tileSystem;
    private Timer continuousTimer;
    /// <summary>
    /// Tile under the detection origin; every line-of-sight trace in the pass starts here.
    /// </summary>
    private TileIndex centerTile;

    [SerializeField]
    private Events events;

    [Serializable]
    private class Events
    {
        public UnityEvent OnExplode;
    }

    /// <summary>
    /// Bodies without a Character that FixedUpdate pushes every physics step in Continuous mode;
    /// characters go to continuousMoverForce.
    /// </summary>
    private readonly HashedArrayList<Rigidbody2D> continuousBodyForce = new HashedArrayList<Rigidbody2D>(8);

    private readonly HashedArrayList<Moveable> continuousMoverForce = new HashedArrayList<Moveable>(8);

    public override void OnApplyEffect()
    {
        // Emptied on every application, so in Continuous mode each repeat rebuilds both lists from
        // the objects detected since.
        continuousBodyForce.Clear();
        continuousMoverForce.Clear();
        events.OnExplode.Invoke();
        ExplodeFrags();
        if (ShakeCamera)
            CameraShaker.Instance.Shake(Trigger.Detection.Origin.position, ShakeParams);
        if (SpawnEffectOnExplode)
            EffectManager.Instance.PlayEffect(EffectToSpawn, null, transform.position, default(Quaternion));
    }

    private void ExplodeFrags()
    {
        if (FragSubExplosion != null)
        {
            // FragSettings must be non-null whenever FragSubExplosion is set; the despawn reset
            // nulls both together.
            for (int i = 0; i < FragSettings.Length; i++)
            {
                ExplodeFrag(FragSubExplosion, FragSettings[i]);
            }
        }
    }

    public void StartExplosion(float delay)
    {
        switch (Type)
        {
            case ExplosionType.Single:
            case ExplosionType.Frags:
                Trigger.StartManualTrigger(delay);
                break;
            case ExplosionType.Continuous:
                continuousBodyForce.Clear();
                continuousMoverForce.Clear();
                // The timer covers the start delay plus the active time: with delay 0.5 and
                // Duration 2, repeating stops 2.5 s after this call.
                continuousTimer.Start(delay + Duration);
                Trigger.StartManualRepeatTrigger(delay);
                break;
            default:
                break;
        }
    }

    public void Update()
    {
        // Polled every frame; the repeating trigger started by StartExplosion keeps firing until
        // this stops it.
        if (continuousTimer.IsComplete())
            Trigger.StopRepeatTrigger();
    }

    public void OnCollide()
    {
        Trigger.StartManualTrigger();
        // On impact the explosion fires at once, and the object is straightened and made kinematic
        // with zero velocity so it stays where it hit.
        transform.rotation = Quaternion.identity;
        if (PhysicObject != null)
        {
            PhysicObject.Body.ResetVelocity();
            PhysicObject.Body.isKinematic = true;
        }
    }

    protected void ExplodeFrag(ExplosionAsset explosionAsset, FragSettings setting)
    {
        // Each fragment spawns at this explosion's position plus its own offset and receives its
        // direction and force before it is thrown or triggered.
        GameObject projectileObject = explosionAsset.CreateGameObject(position: transform.position + (Vector3)setting.Offset);
        ExplosionEffect projectile = projectileObject.GetComponent<ExplosionEffect>();

        projectile.PhysicObject.StartDirection = setting.Direction;
        projectile.PhysicObject.StartForce = setting.Force;

        // A thrown fragment gets dynamic physics with normal gravity and is launched after its
        // delay; the radius assignment requires its collider to be a CircleCollider2D.
        if (setting.Throw)
        {
            projectile.physicObject.Body.isKinematic = false;
            projectile.physicObject.Body.gravityScale = 1f;
            (projectile.PhysicObject.Collider as CircleCollider2D).radius = setting.ColliderRadius;
            Timer.DelayedCall(setting.Delay, projectile.PhysicObject.Throw);
        }
        else
        {
            // A fragment that is not thrown becomes a static, non-colliding object that simply
            // explodes after its delay.
            projectile.physicObject.Body.isKinematic = true;
            projectile.PhysicObject.Collider.enabled = false;
            projectile.PhysicObject.enabled = false;
            projectile.Trigger.StartManualTrigger(setting.Delay);
        }
    }

    public override void OnApplyOnGameObject(GameObject target)
    {
        if (target != null)
        {
            bool continuous = Type == ExplosionType.Continuous;

            // One distance sample serves both the force and the damage multiplier for this target.
            GetMultipliers(target.transform, out float forceMult, out float dmgMult);

            if (ApplyForceOn.HasAny(target.GetTags()))
            {
                if (target.GetComponentInChildren(out Rigidbody2D body))
                {
                    if (!body.HasAnyTags(Tag.NoForce))
                    {
                        // Characters are pushed through their Mover with the damage type and are
                        // skipped while frozen; other bodies get a raw AddForce.
                        if (target.GetComponentInChildren(out Character character))
                        {
                            if (!character.Behaviour.Frozen)
                            {
                                if (!continuous)
                                {
                                    Vector2 dir = GetDirection(character.Behaviour.Mover.transform);
                                    // Shifting 1 by the layer index gives its mask bit, e.g. layer
                                    // 8 becomes 256, which is the key GetForce looks up.
                                    character.Behaviour.Mover.ApplyForce(GetForce(dir * forceMult * Force, (Layer)(1 << target.layer)), ForceMode, DamageType);
                                }
                                else
                                    continuousMoverForce.Add(character.Behaviour.Mover);
                            }
                        }
                        else
                        {
                            if (!continuous)
                            {
                                Vector2 dir = GetDirection(body.transform);
                                body.AddForce(GetForce(dir * forceMult * Force, (Layer)(1 << target.layer)), ForceMode);
                            }
                            else
                                continuousBodyForce.Add(body);
                        }
                    }
                }
            }

            // Damage is independent of the force branch and of Type, so in Continuous mode a
            // target is damaged again on every repeat that detects it.
            if (ApplyDamageOn.HasAny(target.GetTags()))
            {
                if (target.GetComponentInChildren(out Health health))
                {
                    health.ReceiveDamage(dmgMult * Damage, transform, DamageType);
                }
            }
        }
    }

    public void FixedUpdate()
    {
        if (Type == ExplosionType.Continuous)
        {
            for (int i = 0; i < continuousBodyForce.Count; i++)
            {
                Rigidbody2D body = continuousBodyForce[i];
                // The multiplier and direction are recomputed every step, so the push follows the
                // object's current distance as it moves.
                GetMultipliers(body.transform, out float forceMult, out float dmgMult);
                Vector2 dir = GetDirection(body.transform);
                body.AddForce(GetForce(dir * forceMult * Force, (Layer)(1 << body.gameObject.layer)), ForceMode);
            }

            for (int i = 0; i < continuousMoverForce.Count; i++)
            {
                Moveable mover = continuousMoverForce[i];
                GetMultipliers(mover.Body.transform, out float forceMult, out float dmgMult);
                Vector2 dir = GetDirection(mover.transform);
                mover.ApplyForce(GetForce(dir * forceMult * Force, (Layer)(1 << mover.gameObject.layer)), ForceMode, DamageType);
            }
        }
    }

    private Vector2 GetDirection(Transform target)
    {
        // Without a custom direction, objects are pushed away from a point 2 units below the
        // origin, which tilts the push upward: origin (0,0) and target (3,-2) give (3,0),
        // normalized to (1,0).
        return CustomForceDirection ?
            TransformForceDirection ?
            transform.TransformDirection(ForceDirection) :
            ForceDirection :
            (target.position - (Trigger.Detection.Origin.position - (Vector3.up * 2f))).normalized;
    }

    private void GetMultipliers(Transform trans, out float forceMult, out float dmgMult)
    {
        // The range is the sphere radius or, for a box, its larger absolute side; other detection
        // shapes leave it at 0.
        SphereDetection sphere = Trigger.Detection as SphereDetection;
        BoxDetection box = Trigger.Detection as BoxDetection;
        float range = 0f;

        if (sphere != null)
            range = sphere.Radius;
        else if (box != null)
        {
            float x = Mathf.Abs(box.Size.x);
            float y = Mathf.Abs(box.Size.y);
            range = x > y ? x : y;
        }

        // Example: radius 4 and an object 2 units away give 0.5, so both curves are sampled at
        // their midpoint; anything beyond the range clamps to 1.
        float distance = Mathf.Clamp01(DetectionHelper.GetObjectDistance(Trigger.Detection.Origin.position, trans) / range);
        dmgMult = DamageDistanceFallof.Evaluate(distance);
        forceMult = ForceDistanceFallof.Evaluate(distance);
    }

    private Vector2 GetForce(Vector2 baseForce, Layer layer)
    {
        // Layers with no entry keep the unscaled force.
        if (ForceMultipliers.Count > 0 && ForceMultipliers.TryGetValue(layer, out float mult))
            baseForce *= mult;
        return baseForce;
    }

    public override void OnApplyOnTile(Tile tile)
    {
        // Only the first tile of a pass caches the tile system and opens bulk editing on both the
        // tile system and TileEventHandler; OnEffectAppliedOnTiles closes both.
        if (firstTile)
        {
            tileSystem = tile.System;
            centerTile = tileSystem.ClosestTileIndexFromWorld(Trigger.Detection.Origin.position);
            tileSystem.BeginBulkEdit();
            TileEventHandler.BeginBulkEdit();
            firstTile = false;
        }

        TileTraceHit hit = default(TileTraceHit);
        // A tile is erased only when the trace from the centre tile returns false;
        // TileTraceDelegate makes indestructible tiles count as hits, so they shield the tiles
        // behind them.
        if (!tileSystem.TileTrace(centerTile.row, centerTile.column, tile.Index.row, tile.Index.column, ref hit, TileTraceDelegate))
        {
            if (tile.Data.GetUserFlag(Tile.UserFlag.Destructible))
            {
                tileSystem.EraseTile(tile.Index);
                // Recorded so its neighbours can be retagged once the bulk edit ends.
                refreshIndices.Add(tile.Index);

                TileEventHandler.Instance.OnTileDestroyed(tileSystem, tile.Index, Trigger.Detection.Origin.position);
            }
        }
    }

    bool TileTraceDelegate(TileData detectedTile)
    {
        // Only the Indestructible flag stops a trace; other tiles let it pass.
        if (detectedTile.GetUserFlag(Tile.UserFlag.Indestructible))
            return true;
        return false;
    }

    /// <summary>
    /// Static, so it is shared by all explosions; OnEffectAppliedOnTiles clears it after each pass.
    /// </summary>
    private static List<TileIndex> refreshIndices = new List<TileIndex>();

    void RefreshSurroundingTileTags(TileIndex tileIndex)
    {
        int maxRow = tileSystem.RowCount;
        int maxColumn = tileSystem.ColumnCount;

        // Visits the eight cells around the erased tile; indices at or beyond the row or column
        // count are skipped.
        for (int row = tileIndex.row - 1; row <= tileIndex.row + 1; row++)
        {
            if (row >= maxRow)
                continue;

            for (int column = tileIndex.column - 1; column <= tileIndex.column + 1; column++)
            {
                if (column >= maxColumn)
                    continue;

                if (row == tileIndex.row && column == tileIndex.column)
                    continue;

                TileData tile = tileSystem.GetTileOrNull(row, column);

                // Empty cells, and cells whose tile has no brush or no game object, have nothing
                // to tag.
                if (tile == null || tile.brush == null || tile.gameObject == null)
                    continue;

                if (tile.GetUserFlag(Tile.UserFlag.Indestructible))
                    tile.gameObject.AddTags(Tag.Indestructible);
                else if (tile.GetUserFlag(Tile.UserFlag.Destructible))
                    tile.gameObject.AddTags(Tag.Destructible);
            }
        }
    }

    public override void OnEffectAppliedOnTiles()
    {
        // Bulk editing is closed only when this pass opened it; the neighbours are retagged after
        // it closes.
        if (tileSystem != null && tileSystem.BulkEditMode)
        {
            tileSystem.EndBulkEdit();
            TileEventHandler.EndBulkEdit();

            for (int i = 0; i < refreshIndices.Count; i++)
            {
                RefreshSurroundingTileTags(refreshIndices[i]);
            }

            refreshIndices.Clear();
        }

        tileSystem = null;
        // Resets the per-pass state so the next tile pass starts fresh from its own centre tile.
        firstTile = true;
    }

    private class ResetExplosionEffect : ResetTriggerEffect, IResetComponent<ExplosionEffect>
    {
        public void Save(ExplosionEffect component)
        {
            base.Save(component);
        }

        public void Reset(ExplosionEffect component)
        {
            base.Reset(component);
            // A despawned explosion loses any fragment setup, so a pooled instance does not spawn
            // fragments unless they are set up again.
            component.FragSubExplosion = null;
            component.FragSettings = null;
            component.firstTile = true;
        }
    }

    void OnDespawned()
    {
        (this as BaseComponent).Reset<ResetExplosionEffect, ExplosionEffect>(this);
    }

    public override IResetComponent<BaseComponent> Save()
    {
        var data = new ResetExplosionEffect();
        (data as IResetComponent<ExplosionEffect>).Save(this);
        return data;
    }
}
