/*
 * Drives a physics prop's sprite animations and its explosion effect, playing the shared asset's
 * move, stop and hit clips on demand. When the hit clip ends, the behaviour is unparented through
 * an end event registered during initialization. For pooling, Save stores the current sprite
 * collection and sprite id in a memento, and despawning hands the component back to that memento
 * so a reused instance shows the saved frame again.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class PhysicObjectAnimationController : PropAnimationController<PhysicObjectBehaviour>
{
    /// <summary>
    /// Explosion visual effect.
    /// </summary>
    [NonSerialized]
    public VisualEffect ExplodeEffect;

    [NonSerialized]
    public bool SnapExplosion;

    /// <summary>
    /// Registers setting the shared asset end event to unset parent after explosion.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();

        // The end event is registered only when an event handler exists, so without one the hit
        // animation never unparents the behaviour.
        if (EventHandler != null)
        {
            EventHandler.RegisterEndEvent(Behaviour.SharedAsset.HitAnimation, Behaviour.UnsetParent);
        }
    }

    /// <summary>
    /// Creates the visual effect for the explosion.
    /// </summary>
    /// <param name="position">Effect position.</param>
    public void PlayExplosion(Vector3 position)
    {
        // Only the height is changed, and only when SnapExplosion is set, by passing it through
        // MathHelper.FloorTo with a step of 1; x and z always pass through as given.
        position.y = SnapExplosion ? MathHelper.FloorTo(position.y, 1f) : position.y;

        ComponentSingleton<EffectManager>.Instance.PlayEffect(ExplodeEffect, position: position);
    }
 
    public void PlayMove()
    {
        ForcePlay(Behaviour.SharedAsset.MoveAnimation);
    }

    public void PlayStop()
    {
        ForcePlay(Behaviour.SharedAsset.StopAnimation);
    }

    public void PlayHit()
    {
        ForcePlay(Behaviour.SharedAsset.HitAnimation);
    }

    private void OnDespawned()
    {
        // Routes this component through the memento's reset path, which puts back the sprite that
        // Save captured.
        this.Reset<ResetPhysicBarrelAnimationController, PhysicObjectAnimationController>(this);
    }

    public override IResetComponent<BaseComponent> Save()
    {
        var memento = new ResetPhysicBarrelAnimationController();
        memento.Save(this);
        return memento;
    }

    #region Memento
    private class ResetPhysicBarrelAnimationController : BaseComponent.ResetBaseComponent, IResetComponent<PhysicObjectAnimationController>
    {
        private tk2dSpriteCollectionData collection;
        private int spriteId;

        public void Save(PhysicObjectAnimationController component)
        {
            base.Save(component);
            // The id and the collection are stored together because SetSprite needs both to
            // rebuild the same frame.
            spriteId = component.Animator.Sprite.spriteId;
            collection = component.Animator.Sprite.Collection;
        }

        public void Reset(PhysicObjectAnimationController component)
        {
            base.Reset(component);
            component.Animator.Sprite.SetSprite(collection, spriteId);
        }
    }
    #endregion
}
