/*
 * Drives a blocker character's sprite animations, taking clips from the shared asset's overlord
 * animation set. Initialize caches seven clip settings and wires end and trigger events back into
 * the behaviour: explode end calls OnExploded, the block clip is followed by walking, sacrifice
 * end kills the character, spit end stops spitting, and named frame triggers start blocking,
 * spitting and exploding. Speed changes and ground hits pick a clip from the behaviour's mutation
 * type, while mutation effects force-play explode, scream or spit-aim. Most other character
 * callbacks do nothing. Save and OnDespawned use the nested reset type to store and restore state.
 */
using System;
using UnityEngine;

public sealed class BlockerAnimationController : CharacterAnimationController<BlockerBehaviour, ZombieAsset>
{
    public override void Initialize()
    {
        // Checked before base.Initialize, so when CanExecute is false no clips are cached and no
        // events are registered.
        if (!base.CanExecute)
        {
            return;
        }
        base.Initialize();
        this.CurrentAnimationAsset = this.SharedAsset.OverlordAnimations;
        // The base class gets the same asset the fields below read from, so inherited clips such
        // as Walk and Stand and the blocker clips come from one set.
        base.InitializeAnimations(this.CurrentAnimationAsset);
        this.explode = this.CurrentAnimationAsset[Animations.Explode];
        this.scream = this.CurrentAnimationAsset[Animations.Scream];
        this.spit = this.CurrentAnimationAsset[Animations.Spit];
        this.spitAim = this.CurrentAnimationAsset[Animations.SpitAim];
        this.block = this.CurrentAnimationAsset[Animations.OverlordTransfom];
        this.sacrifice = this.CurrentAnimationAsset[Animations.Sacrifice];
        this.jump = this.CurrentAnimationAsset[Animations.Jump];
        // Only the spit registration passes true as the last argument.
        base.EventHandler.RegisterEndEvent(this.explode, new Action(this.Behaviour.OnExploded), false);
        // Once the block clip ends the blocker starts walking, with the renderer switched on.
        base.EventHandler.RegisterEndEvent(this.block, delegate ()
        {
            this.Play(this.Walk, null, false, true);
        }, false);
        // The sacrifice clip ends in death with DamageType.Sacrifice.
        base.EventHandler.RegisterEndEvent(this.sacrifice, delegate ()
        {
            this.Behaviour.Health.Kill(null, DamageType.Sacrifice, true, null);
        }, false);
        base.EventHandler.RegisterEndEvent(this.spit, new Action(this.Behaviour.Character.StopSpit), true);
        // These strings are frame event names matched against the clips' trigger frames.
        base.EventHandler.RegisterTriggerEvent("start_blocking", new Action(this.Behaviour.Block), false);
        base.EventHandler.RegisterTriggerEvent("spit", new Action(this.Behaviour.Character.OnSpit), false);
        base.EventHandler.RegisterTriggerEvent("on_explode", new Action(this.Behaviour.OnExplode), false);
    }

    /// <summary>
    /// Force-plays the block clip without locking other animations; its registered end event then
    /// plays Walk.
    /// </summary>
    public void PlayBlock()
    {
        this.ForcePlay(this.block, null, false, false, true);
    }

    /// <summary>
    /// Chooses a looping clip from the mutation type. Example: Spit plays the spit clip; any type
    /// not listed, such as Explode, falls to default, which plays Stand when there is no
    /// BlockerEffect or its trigger is inactive and Walk otherwise.
    /// </summary>
    private void PlayBlockerAnim()
    {
        switch (this.Behaviour.Mutation.EffectType)
        {
            case MutationType.Run:
                this.Play(this.Sprint, null, false, true);
                break;

            case MutationType.Spit:
                this.Play(this.spit, null, false, true);
                break;

            case MutationType.Scream:
                this.Play(this.scream, null, false, true);
                break;

            case MutationType.Jump:
                this.Play(this.jump, null, false, true);
                break;

            default:
                if (this.Behaviour.BlockerEffect == null || !this.Behaviour.BlockerEffect.Trigger.IsActive)
                {
                    this.Play(this.Stand, null, false, true);
                }
                else
                {
                    this.Play(this.Walk, null, false, true);
                }
                break;
        }
    }

    public override void PlayTurn()
    {
    }

    public override void OnSpawn(Parameters param = null)
    {
        // Only flips the mover's orientation; no clip is started here.
        this.Behaviour.Mover.InvertOrientation();
    }

    public override void PlayRandomIdle()
    {
    }

    public override void OnScared()
    {
    }

    public override void OnSacrificeStart()
    {
        this.Play(this.sacrifice, null, false, true);
    }

    public override void OnScreamStart(Vector3 screamPosition)
    {
    }

    public override void OnScreamEnd()
    {
    }

    public override void OnDirectionChange()
    {
    }

    public override void OnSpeedChange()
    {
        // While airborne a speed change replaces nothing.
        if (this.Behaviour.Mover.IsGrounded)
        {
            this.PlayBlockerAnim();
        }
    }

    public override void Mutate(CharacterMutation mutation)
    {
    }

    public override void OnMutationStart(CharacterMutation mutation, bool playAnimation)
    {
    }

    public override void ApplyMutationEffect(CharacterMutation effect)
    {
        // A null effect is ignored, and types other than Explode, Scream and Spit play nothing.
        if (effect == null)
        {
            return;
        }
        switch (effect.Type)
        {
            case MutationType.Explode:
                this.ForcePlay(this.explode, null, false, false, true);
                break;

            case MutationType.Scream:
                this.ForcePlay(this.scream, null, false, false, true);
                break;

            case MutationType.Spit:
                // Spit shows the aiming clip; the spit clip itself starts through StartSpit.
                this.ForcePlay(this.spitAim, null, false, false, true);
                break;
        }
    }

    public override void Select()
    {
    }

    public override void DeSelect()
    {
    }

    public override void AfterHitGround()
    {
        // The behaviour is told first, and a clip is chosen only if the mover then reports being
        // grounded.
        this.Behaviour.AfterHitGround();

        if (this.Behaviour.Mover.IsGrounded)
        {
            this.PlayBlockerAnim();
        }
    }

    /// <summary>
    /// Same clip as the Explode mutation effect; its end triggers OnExploded through the event
    /// registered in Initialize.
    /// </summary>
    internal void Explode()
    {
        this.ForcePlay(this.explode, null, false, false, true);
    }

    public override void AfterSpawn()
    {
    }

    public override void StartSpit()
    {
        this.ForcePlay(this.spit, null, false, false, true);
    }

    public override void OnSpit()
    {
    }

    public override void StopSpit()
    {
    }

    public override void OnImminentFall()
    {
    }

    public override void OnInteractNearby(GameObject interact)
    {
    }

    public override void OnVision(GameObject target)
    {
    }

    public override void OnVisionLost(GameObject target)
    {
    }

    public override void OnDanger(GameObject dangerGo)
    {
    }

    public override void OnWakeUp(GameObject waker)
    {
    }

    public override void OnAlert(GameObject alert)
    {
    }

    public override void OnAlert(GameObject alert, Vector3 position, float radius)
    {
    }

    public override void OnIdle()
    {
    }

    public override void WillExplodeNearby(Vector3 position, float radius)
    {
    }

    public override void OnApplyForce()
    {
    }

    public override void OnMovingObject(bool onMovingObject)
    {
    }

    public override void OnStep()
    {
    }

    public override void OnClimb()
    {
    }

    public override void OnStartClimbing()
    {
    }

    public override void CanClimbWall()
    {
    }

    public override void CannotClimbWall()
    {
    }

    public override void CanStepOverWall()
    {
    }

    public override void OnStuck()
    {
    }

    public override void OnFall()
    {
        // Skipped while exploding or before blocking starts, so a fall cannot replace the
        // explosion clip.
        if (this.Behaviour.Exploding || !this.Behaviour.IsBlocking)
        {
            return;
        }
        this.Play(this.FallAnimation, null, false, true);
    }

    public override void OnHitGround(float velocity)
    {
        // Same guard as OnFall; every landing velocity plays the low landing clip.
        if (this.Behaviour.Exploding || !this.Behaviour.IsBlocking)
        {
            return;
        }
        this.Play(this.FallLandingLow, null, false, true);
    }

    public override void OnDamage(Parameters lastDamages = null)
    {
    }

    public override void OnMagazineEmpty()
    {
    }

    public override void OnWeaponEmpty()
    {
    }

    public override void OnDie(Parameters param = null)
    {
        // Without parameters there is no death clip or corpse, but despawning still happens below.
        if (param != null)
        {
            DamageType damageType = param.GetValue<DamageType>("DamageType");
            Transform attacker = param.GetValue<Transform>("Attacker");
            base.PlayDeath(CorpseType.Zombie, attacker, this.Behaviour.Character, damageType);
        }
        // Despawn happens on every call, whether or not a death clip was started.
        ComponentSingleton<GamePoolManager>.Instance.Despawn(base.transform);
    }

    public override void OnTargetAcquired()
    {
    }

    public override void OnTargetLost()
    {
    }

    public override void OnStopAiming()
    {
    }

    public override void OnGrabbed(Transform assailant)
    {
    }

    public override void OnTargetMissed()
    {
    }

    public override void OnAttackStart()
    {
    }

    public override void OnAttack()
    {
    }

    public override void OnAttackHit()
    {
    }

    public override void OnAttackStop()
    {
    }

    public override void OnReloaded()
    {
    }

    private void OnDespawned()
    {
        // Restores the state captured by the nested reset type.
        base.Reset<BlockerAnimationController.ResetBlockerAnimationController, BlockerAnimationController>(this);
    }

    public override BaseComponent.IResetComponent<BaseComponent> Save()
    {
        // The saved object holds only the character-level state, as the nested class adds no
        // fields.
        BlockerAnimationController.ResetBlockerAnimationController resetBlockerAnimationController = new BlockerAnimationController.ResetBlockerAnimationController();
        resetBlockerAnimationController.Save(this);
        return resetBlockerAnimationController;
    }

    /// <summary>
    /// These settings are filled in Initialize and stay at their default until it runs.
    /// </summary>
    private AnimationSettings explode;

    private AnimationSettings scream;

    private AnimationSettings spit;

    private AnimationSettings spitAim;

    private AnimationSettings block;

    private AnimationSettings sacrifice;

    private AnimationSettings jump;

    /// <summary>
    /// Adds no state of its own; both methods delegate to the character-level reset so the base
    /// class handles the reset work.
    /// </summary>
    private class ResetBlockerAnimationController : CharacterAnimationController<BlockerBehaviour, ZombieAsset>.ResetCharacterAnimationController, BaseComponent.IResetComponent<BlockerAnimationController>
    {
        public void Save(BlockerAnimationController component)
        {
            base.Save(component);
        }

        public void Reset(BlockerAnimationController component)
        {
            base.Reset(component);
        }
    }
}
