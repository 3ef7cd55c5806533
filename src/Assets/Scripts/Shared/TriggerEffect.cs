/*
 * Runs an effect that a trigger starts, applies to tiles and game objects, and stops. StartEffect,
 * ApplyEffect and StopEffect each run a fixed sequence of virtual hooks that subclasses override.
 * The activation methods map onto the component's enabled flag. Started and DetectedGameObjects
 * are shared state that the nested reset snapshot clears, so a reset effect is unstarted and has
 * an empty detection list.
 */
using UnityEngine;
using C5;

public abstract class TriggerEffect : BaseComponent, IDestroyable, IActivable
{
    [ReadOnly(true)]
    public bool DespawnOnEnd;
    public bool Started { get; private set; }
    public Trigger Trigger { get; set; }
    public HashedArrayList<GameObject> DetectedGameObjects { get; set; }

    public void StartEffect()
    {
        Started = true;
        OnStartEffect();
    }
    /// <summary>
    /// Looks for a Trigger on the same GameObject only when none was assigned before Start.
    /// </summary>
    void Start()
    {
        if (Trigger == null)
        {
            Trigger = GetComponent<Trigger>();
        }
    }
    /// <summary>
    /// Hooks run in this order: OnApplyEffect, OnApplyOnTile per tile, OnEffectAppliedOnTiles,
    /// OnApplyOnGameObject per object that passes CheckConditions (which accepts all by default),
    /// OnEffectAppliedOnGameObjects, then OnEffectApplied. A null list skips only its own loop, and
    /// the hooks around it still run.
    /// </summary>
    public void ApplyEffect(HashedArrayList<GameObject> objects, HashedArrayList<Tile> tiles, bool stopAfter = false)
    {
        OnApplyEffect();

        if(tiles != null)
        {
            for(int i = 0; i < tiles.Count; i++)
            {
                var tile = tiles[i];
                ApplyOnTile(tile);
            }
        }

        OnEffectAppliedOnTiles();

        if (objects != null)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                var gameObject = objects[i];
                ApplyOnGameObject(gameObject);
            }
        }

        OnEffectAppliedOnGameObjects();
        OnEffectApplied();
    }
    public void StopEffect()
    {
        Started = false;
        OnEffectDone();

        if(DespawnOnEnd)
            ComponentSingleton<GamePoolManager>.Instance.Despawn(transform);
    }

    public virtual void ResetEffect() {}

    void ApplyOnGameObject(GameObject target)
    {
        if (CheckConditions(target))
        {
            OnApplyOnGameObject(target);
        }
    }
    void ApplyOnTile(Tile tile)
    {
        OnApplyOnTile(tile);
    }

    public virtual void OnStartEffect() { }
    public virtual void OnApplyEffect() { }
    public virtual bool CheckConditions(GameObject target) { return true; }
    public virtual void OnApplyOnGameObject(GameObject target) { }
    public virtual void OnApplyOnTile(Tile tile) { }
    public virtual void OnEffectApplied() { }
    public virtual void OnEffectAppliedOnTiles() { }
    public virtual void OnEffectAppliedOnGameObjects() { }
    public virtual void OnEffectDone() { }

    public virtual void Destroy()
    {
        // The second argument lets DestroyImmediate remove the component even when it belongs to
        // an asset.
        DestroyImmediate(this, true);
    }

    public virtual bool IsActive
    {
        get { return this.enabled; }
    }

    public virtual void SetActive()
    {
        this.enabled = true;
    }

    public void SetActive(bool state)
    {
        if (state)
            SetActive();
        else
            SetInactive();
    }

    /// <summary>
    /// ResetEffect runs before the component is disabled, so subclass state is cleared first.
    /// </summary>
    public virtual void SetInactive()
    {  
        ResetEffect();
        this.enabled = false;
    }

    public virtual void ToggleActivation()
    {
        SetActive(!IsActive);
    }

    void OnDespawned()
    {
        this.Reset<ResetTriggerEffect, TriggerEffect>(this);
    }

    public override BaseComponent.IResetComponent<BaseComponent> Save()
    {
        var reset = new ResetTriggerEffect();
        reset.Save(this);
        return reset;
    }

    protected class ResetTriggerEffect : BaseComponent.ResetBaseComponent, BaseComponent.IResetComponent<TriggerEffect>
    {
        public void Save(TriggerEffect component)
        {
            base.Save(component);
        }
        /// <summary>
        /// After the base reset and ResetEffect, clears Started and empties the detected list. A
        /// null list stays null.
        /// </summary>
        public void Reset(TriggerEffect component)
        {
            base.Reset(component);

            component.ResetEffect();
            component.Started = false;

            if (component.DetectedGameObjects != null)
                component.DetectedGameObjects.Clear();
        }
    }
}
