/*
 * Makes a blocker explode when its trigger detects something. Initialize copies the detection
 * radius and explosion from a mutation, the first hit turns the trigger off and calls Explode, and
 * the pool reset turns the trigger back on.
 */
using UnityEngine;

public class BlockerExplodeEffect : TriggerEffect
{
    [SerializeField]
    SphereDetection detector;
    [SerializeField]
    Trigger trigger;
    BlockerBehaviour behaviour;

    public ExplosionAsset Explosion { private set; get; }
    

    /// <summary>
    /// Must run before any detection, since the first hit calls Explode on the behaviour stored
    /// here.
    /// </summary>
    public void Initialize(BlockerMutation mutation, BlockerBehaviour blocker)
    {
        detector.Radius = mutation.ExplosionDetectionRadius;
        Explosion = mutation.Explosion;
        behaviour = blocker;
    }

    public override void OnApplyOnGameObject(GameObject target)
    {
        trigger.SetActive(false);
        behaviour.Explode();
    }

    void OnDespawned()
    {
        Reset<ResetBlockerExplodeEffect, BlockerExplodeEffect>(this);
    }

    public override IResetComponent<BaseComponent> Save()
    {
        var saved = new ResetBlockerExplodeEffect();
        saved.Save(this);
        return saved;
    }

    protected class ResetBlockerExplodeEffect : ResetBaseComponent, IResetComponent<BlockerExplodeEffect>
    {
        public void Save(BlockerExplodeEffect component)
        {
            base.Save(component);
        }

        public void Reset(BlockerExplodeEffect component)
        {
            base.Reset(component);
            component.trigger.SetActive(true);
        }
    }
}
