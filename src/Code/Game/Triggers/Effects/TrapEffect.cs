/*
 * Applies a trap to detected objects, either damaging them at a fixed rate while they stay inside
 * or killing them once after a delay. The per-trap dictionary holds the time of each target's last
 * damage and is pruned of targets that have left at every application. Kill scheduling uses a
 * static set shared by all traps, so a target has only one pending kill at a time; scene loads
 * clear the set. Activation changes play the trap's animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[SerializeInEditor("Trap")]
public class TrapEffect : TriggerEffect
{
    /// <summary>
    /// How often damages are applied (in seconds)
    /// </summary>
    [Min(0f)]
    [Tooltip("How often damages are applied (in seconds)")]
    public float DamageRate = 1f;
    public TrapAnimationController Animation;
    public TrapMode Mode;
    [Min(0f)]
    public float KillDelay;
    [Min(0f)]
    public float Damage;
    [SerializeInEditor("Damage Type")]
    public DamageType DamageType;
    /// <summary>
    /// Time of each present target's last damage, used only by DamageOverTime.
    /// </summary>
    private readonly Dictionary<GameObject, float> currentTargets = new Dictionary<GameObject, float>();

    protected override void OnCreate()
    {
        base.OnCreate();

        // Gives the animation controller a reference back to this trap.
        if (Animation != null)
            Animation.Trap = this;
    }

    static readonly List<GameObject> ObjectToRemove = new List<GameObject>(100);
    /// <summary>
    /// Shared by every trap: a target already waiting here is not scheduled again by any trap until
    /// its kill runs.
    /// </summary>
    static readonly HashSet<GameObject> WaitForKill = new HashSet<GameObject>();

    static TrapEffect()
    {
        SceneLoader.OnLoadScene += ClearKillWaitList;
    }

    static void ClearKillWaitList()
    {
        WaitForKill.Clear();
        ObjectToRemove.Clear();
    }

    public override void OnApplyEffect()
    {
        ObjectToRemove.Clear();

        // Find the game objects leaving the trap
        foreach (var target in currentTargets)
        {
            // Targets no longer detected lose their timestamp, so on re-entry they are treated as
            // new and damaged immediately.
            if (!DetectedGameObjects.Contains(target.Key))
                ObjectToRemove.Add(target.Key);
        }

        for (int i = 0; i < ObjectToRemove.Count; i++)
        {
            var obj = ObjectToRemove[i];
            currentTargets.Remove(obj);
        }
    }

    public override void OnApplyOnGameObject(GameObject target)
    {
        switch (Mode)
        {
            case TrapMode.DamageOverTime:

                // A new target
                if (!currentTargets.ContainsKey(target))
                    currentTargets.Add(target, -DamageRate);

                // Check last damaged time
                if (Time.time >= currentTargets[target] + DamageRate)
                {
                    // Deal damage to the target
                    DamageTarget(target);
                    currentTargets[target] = Time.time;
                }

                break;

            case TrapMode.Kill:

                if (!WaitForKill.Contains(target))
                {
                    // The kill runs after KillDelay even if the target leaves the trap meanwhile.
                    Timer.DelayedCall(KillDelay, () => KillTarget(target));
                    WaitForKill.Add(target);
                }

                break;
        }
    }

    private void DamageTarget(GameObject target)
    {
        if (target != null && target.GetComponentInChildren(out Health health))
            health.ReceiveDamage(Damage, transform, DamageType);
    }

    private void KillTarget(GameObject target)
    {
        if (target != null)
        {
            // Inactive or already dead targets are not killed again; the set entry is removed
            // either way once the target still exists.
            if (target.activeInHierarchy && target.GetComponentInChildren(out Health health))
            if (health != null && !health.IsDead) health.Kill(transform, DamageType);

            WaitForKill.Remove(target);
        }
    }

    public override void SetActive()
    {
        base.SetActive();

        if (Animation != null)
            Animation.PlayActivation();
    }

    public override void SetInactive()
    {
        base.SetInactive();

        if (Animation != null)
            Animation.PlayDeactivation();
    }

    private class ResetTrapEffect : ResetTriggerEffect, IResetComponent<TrapEffect>
    {
        public void Save(TrapEffect component)
        {
            base.Save(component);
        }

        public void Reset(TrapEffect component)
        {
            base.Reset(component);

            // Clears the damage timestamps of a despawned trap; kill requests already waiting in
            // the static set are left alone.
            component.currentTargets.Clear();
        }
    }

    void OnDespawned()
    {
        (this as BaseComponent).Reset<ResetTrapEffect, TrapEffect>(this);
    }

    public override IResetComponent<BaseComponent> Save()
    {
        var data = new ResetTrapEffect();
        (data as IResetComponent<TrapEffect>).Save(this);
        return data;
    }
}
