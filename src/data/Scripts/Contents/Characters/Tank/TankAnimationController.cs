/*
 * Drives the tank zombie's sprite animations and links them to its behaviour. Initialize caches
 * clip settings from the tank animation set and registers two kinds of callbacks: some run when a
 * clip ends and others run on named events inside a clip. Behaviour code calls the public methods
 * and overrides to start clips, and the callbacks call back into the behaviour, so most actions
 * run as chains. For example, a dash goes from the start clip to Sprint, then to decelerate or
 * hitWall, then to AfterDash. Many inherited hooks have empty bodies, so those events play nothing
 * for the tank.
 */
using System;
using System.Runtime.CompilerServices;
using DG.Tweening;

/// <summary>
/// Inherited from CharacterAnimationController
/// Manager of all the tank animations
/// </summary>
public sealed class TankAnimationController : CharacterAnimationController<TankBehaviour, ZombieAsset>
{
    /// <summary>
    /// Effect played at the tank's position when it lands with the Jump mutation active.
    /// NonSerialized means Unity serialization never fills it, so only code that assigns it sets a
    /// value.
    /// </summary>
    [NonSerialized]
    public VisualEffect JumpHitGround;

    /// <summary>
    /// Clip settings cached from the tank set in Initialize. Several of them carry end callbacks
    /// registered there, so swapping one changes which behaviour step follows it.
    /// </summary>
    private AnimationSettings attack;
    private AnimationSettings attackWall;
    private AnimationSettings decelerate;
    private AnimationSettings jump;
    private AnimationSettings jumpFall;
    private AnimationSettings jumpReception;
    private AnimationSettings hitWall;
    private AnimationSettings sprintStart;

    private AnimationSettings explode;
    private AnimationSettings sacrifice;
    private AnimationSettings scream;
    private AnimationSettings spit;
    private AnimationSettings spitAim;
    private AnimationSettings tank;

    public override void Initialize()
    {
        // Returns before base.Initialize, so when CanExecute is false neither the base setup nor
        // any caching or registration happens.
        if (!CanExecute)
            return;

        base.Initialize();

        // The tank reads TankAnimations rather than the shared default set, and
        // InitializeAnimations receives the same set that the fields below are read from.
        this.CurrentAnimationAsset = this.SharedAsset.TankAnimations;

        this.InitializeAnimations(this.CurrentAnimationAsset);

        attack = CurrentAnimationAsset[Animations.Attack];
        attackWall = CurrentAnimationAsset[Animations.AttackProp];
        decelerate = CurrentAnimationAsset[Animations.Decelerate];
        tank = CurrentAnimationAsset[Animations.TankTransform];

        explode = CurrentAnimationAsset[Animations.Explode];
        sacrifice = CurrentAnimationAsset[Animations.Sacrifice];
        scream = CurrentAnimationAsset[Animations.Scream];
        spit = CurrentAnimationAsset[Animations.Spit];
        spitAim = CurrentAnimationAsset[Animations.SpitAim];

        jump = CurrentAnimationAsset[Animations.Jump];
        jumpFall = CurrentAnimationAsset[Animations.JumpFall];
        jumpReception = CurrentAnimationAsset[Animations.JumpReception];

        hitWall = CurrentAnimationAsset[Animations.HitWall];
        sprintStart = CurrentAnimationAsset[Animations.SprintStart];

        // End callbacks finish each action. Sacrifice and explode kill the tank with different
        // damage types, the transform clip completes the mutation and scream ends the scream.
        // sprintStart continues into PlayDash, and both ways of stopping a dash lead to AfterDash.
        this.EventHandler.RegisterEndEvent(sacrifice, () => this.Behaviour.Health.Kill(null, DamageType.Sacrifice, true, null), false);
        this.EventHandler.RegisterEndEvent(tank, () => this.Behaviour.AfterMutation(true), false);
        this.EventHandler.RegisterEndEvent(scream, Behaviour.EndScream, false);
        this.EventHandler.RegisterEndEvent(sprintStart, PlayDash, false);
        this.EventHandler.RegisterEndEvent(decelerate, Behaviour.AfterDash, false);
        this.EventHandler.RegisterEndEvent(hitWall, Behaviour.AfterDash, false);
        this.EventHandler.RegisterEndEvent(jumpReception, AfterHitGround, false);
        this.EventHandler.RegisterEndEvent(explode, () => Behaviour.Health.Kill(null, DamageType.None, true, null), false);
        this.EventHandler.RegisterEndEvent(spit, Behaviour.Character.StopSpit, true);

        // Trigger callbacks are keyed by event name, so hits, dash phases, the scream, the spit
        // and the explosion happen when the playing clip raises that event rather than when it
        // starts.
        this.EventHandler.RegisterTriggerEvent("attack_hit", OnAttackHit, false);
        this.EventHandler.RegisterTriggerEvent("attack_stop", OnAttackStop, false);
        this.EventHandler.RegisterTriggerEvent("dash_slide", Behaviour.DashSlide, false);
        this.EventHandler.RegisterTriggerEvent("dash_end", Behaviour.StopDash, false);
        this.EventHandler.RegisterTriggerEvent("step", TankWalk, false);
        this.EventHandler.RegisterTriggerEvent("scream", Behaviour.TankScream, false);
        this.EventHandler.RegisterTriggerEvent("spit", Behaviour.Character.OnSpit, false);
        this.EventHandler.RegisterTriggerEvent("on_explode", Behaviour.OnExplode, false);
    }

    private bool firstWalkSound = true;

    /// <summary>
    /// Runs on each step event. The shake strength comes from the tank mutation's walkShaking
    /// value, and the shake is skipped whenever the mover is not grounded.
    /// </summary>
    private void TankWalk()
    {
        if (Behaviour.Mover.IsGrounded)
            ComponentSingleton<CameraShaker>.Instance.Shake(transform.position, Behaviour.TankMutation.walkShaking);

        firstWalkSound = !firstWalkSound;
    }

    public void PlayStatic()
    {
        ForcePlay(this.Stand, null, false, true);
    }

    /// <summary>
    /// Only a static tank reacts. It fades to white over 0.5 and moves to the Zombie sorting layer,
    /// then clears the static flag and calls AfterWakeUp at once, with no wake-up clip.
    /// </summary>
    public override void OnWakeUp(UnityEngine.GameObject waker)
    {
        if (!Behaviour.IsStatic)
            return;

        this.SetSpriteColor(UnityEngine.Color.white, 0.5f, null, false);
        this.Animator.Renderer.sortingLayerName = "Zombie";

        Behaviour.UnsetStatic();
        Behaviour.AfterWakeUp();
    }

    public override void OnSpawn(Parameters param = null)
    {
    }

    public override void OnSacrificeStart()
    {
        Play(sacrifice, null, false);
    }

    public override void PlayTurn()
    {
        this.Behaviour.Mover.InvertOrientation();
    }

    public override void PlayRandomIdle()
    {
    }

    public override void OnScared()
    {
    }

    public override void OnScreamStart(UnityEngine.Vector3 screamPosition)
    {
    }

    public override void OnScreamEnd()
    {
    }

    public override void OnDirectionChange()
    {
    }

    /// <summary>
    /// Maps the mover's speed to a locomotion clip, and standing picks a random Stand variant each
    /// time. While Frozen or Decelerating is set the current clip is left alone; for example, a
    /// decelerate clip started by PlayDashStop can then reach its AfterDash end callback.
    /// </summary>
    public override void OnSpeedChange()
    {
        if (Behaviour.Frozen || Behaviour.Decelerating)
            return;

        switch (this.Behaviour.Mover.CurrentSpeed)
        {
            case MoveSpeed.None:
                this.Play(this.CurrentAnimationAsset[Animations.Stand].GetRandom(), null, false, true);
                break;
            case MoveSpeed.Walk:
                this.Play(this.Walk, null, false, true);
                break;
            case MoveSpeed.Run:
                this.Play(this.Run, null, false, true);
                break;
            case MoveSpeed.Sprint:
                this.Play(this.Sprint, null, false, true);
                break;
        }
    }

    public override void Mutate(CharacterMutation mutation)
    {
    }

    /// <summary>
    /// Only a Tank mutation with playAnimation set plays the transform clip. Its end callback calls
    /// AfterMutation(true), so when playAnimation is false nothing here calls AfterMutation.
    /// </summary>
    public override void OnMutationStart(CharacterMutation mutation, bool playAnimation)
    {
        if (playAnimation && mutation.Type == MutationType.Tank)
            ForcePlay(tank, null, true, false);
    }

    /// <summary>
    /// Explode and Scream start clips whose end callbacks finish the effect. Spit only starts the
    /// aiming clip, because the spit clip itself waits for StartSpit. Any other type plays nothing.
    /// </summary>
    public override void ApplyMutationEffect(CharacterMutation effect)
    {
        if (effect == null)
            return;

        switch (effect.Type)
        {
            case MutationType.Explode:
                ForcePlay(explode, null, false, false);
                break;

            case MutationType.Scream:
                ForcePlay(scream, null, false, false);
                break;

            case MutationType.Spit:
                ForcePlay(spitAim, null, false, false);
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
        this.Behaviour.AfterHitGround();
    }

    public override void AfterSpawn()
    {
    }

    public override void StartSpit()
    {
        ForcePlay(spit, null, false, false);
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

    public override void OnInteractNearby(UnityEngine.GameObject interact)
    {
    }

    public override void OnVision(UnityEngine.GameObject target)
    {
    }

    public override void OnVisionLost(UnityEngine.GameObject target)
    {
    }

    public override void OnDanger(UnityEngine.GameObject dangerGo)
    {
    }

    public override void OnAlert(UnityEngine.GameObject alert)
    {
    }

    public override void OnAlert(UnityEngine.GameObject alert, UnityEngine.Vector3 position, float radius)
    {
    }

    public override void OnIdle()
    {
    }

    public override void WillExplodeNearby(UnityEngine.Vector3 position, float radius)
    {
    }

    /// <summary>
    /// A push is handled as a fall, so it is subject to the same Exploding and Frozen checks.
    /// </summary>
    public override void OnApplyForce()
    {
        OnFall();
    }

    public override void OnMovingObject(bool onMovingObject)
    {
    }

    public override void OnStep()
    {
        Play(Stepover, null, false, true);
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

    /// <summary>
    /// While Exploding or Frozen is set, the current clip keeps playing.
    /// </summary>
    public override void OnFall()
    {
        if (Behaviour.Exploding || Behaviour.Frozen)
            return;

        Play(FallAnimation, null, false, true);
    }

    /// <summary>
    /// Exploding returns before the camera shake; otherwise every landing shakes by
    /// hitGroundShaking. The clip then depends on the active mutation effect. Run goes straight
    /// back to Sprint unless decelerating. Jump plays the landing effect and jumpReception, then
    /// stops the jump, and jumpReception's end callback later calls AfterHitGround. Any other case
    /// uses the base landing.
    /// </summary>
    public override void OnHitGround(float velocity)
    {
        if (Behaviour.Exploding)
            return;

        this.ResetStepping();
        ComponentSingleton<CameraShaker>.Instance.Shake(transform.position, Behaviour.TankMutation.hitGroundShaking);

        if (this.Behaviour.Mutation.EffectType == MutationType.Run && !Behaviour.Decelerating)
        {
            this.ForcePlay(this.Sprint, null, false, false);
        }
        else if (this.Behaviour.Mutation.EffectType == MutationType.Jump)
        {
            ComponentSingleton<EffectManager>.Instance.PlayEffect(this.JumpHitGround, null, this.transform.position, default(UnityEngine.Quaternion), false, 0, 0);
            this.ForcePlay(this.jumpReception, null, false);
            this.Behaviour.StopJump();
        }
        else
        {
            base.OnHitGround(velocity);
        }
    }

    public override void StartJump()
    {
        Play(jump, null, false, true);
    }

    public override void JumpFall()
    {
        if (Behaviour.Exploding)
            return;

        Play(jumpFall, null, false, true);
    }

    public override void OnHitWall(UnityEngine.Vector2 normal)
    {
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

    /// <summary>
    /// A null param skips the death animation and corpse, but the tank is still handed to
    /// GamePoolManager.Despawn.
    /// </summary>
    public override void OnDie(Parameters param = null)
    {
        if (param != null)
        {
            var damageType = param.GetValue<DamageType>("DamageType");

            PlayDeath(CorpseType.Zombie, param.GetValue<UnityEngine.Transform>("Attacker"), Behaviour.Character, damageType);
        }

        ComponentSingleton<GamePoolManager>.Instance.Despawn(transform);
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

    public override void OnGrabbed(UnityEngine.Transform assailant)
    {
    }

    public override void OnTargetMissed()
    {
    }

    public override void OnAttackStart()
    {
    }

    /// <summary>
    /// IsSelfAttack selects attackWall, which holds the AttackProp settings; otherwise the regular
    /// attack plays. The hit itself is applied later by the attack_hit event, not here.
    /// </summary>
    public override void OnAttack()
    {
        if (Behaviour.Frozen)
            return;

        ForcePlay(Behaviour.Attacker.IsSelfAttack() ? attackWall : attack, null, false);
    }

    public override void OnAttackHit()
    {
        Behaviour.OnAttackHit();
    }

    public override void OnAttackStop()
    {
        Behaviour.OnAttackStop();
    }

    public override void OnReloaded()
    {
    }

    /// <summary>
    /// First step of a dash. When sprintStart ends, its callback runs PlayDash, which starts the
    /// dash in the behaviour before switching to Sprint.
    /// </summary>
    public void PlayDashStart()
    {
        ForcePlay(sprintStart, null, false);
    }

    public void PlayDash()
    {
        Behaviour.StartDash();
        ForcePlay(Sprint, null, false);
    }

    /// <summary>
    /// A stun ends the dash with hitWall, otherwise with decelerate. Both clips' end callbacks call
    /// Behaviour.AfterDash.
    /// </summary>
    public void PlayDashStop(bool stun)
    {
        ForcePlay(stun ? hitWall : decelerate, null, false);
    }

    private void OnDespawned()
    {
        this.Reset<ResetTankAnimationController, TankAnimationController>(this);
    }

    public override BaseComponent.IResetComponent<BaseComponent> Save()
    {
        var item = new ResetTankAnimationController();
        item.Save(this);
        return item;
    }

    /// <summary>
    /// Adds only the walk step flag to the base character reset. Save stores nothing beyond the
    /// base state, and Reset sets the flag back to true.
    /// </summary>
    private class ResetTankAnimationController : ResetCharacterAnimationController, BaseComponent.IResetComponent<TankAnimationController>
    {
        public void Save(TankAnimationController component)
        {
            base.Save(component);
        }

        public void Reset(TankAnimationController component)
        {
            base.Reset(component);

            component.firstWalkSound = true;
        }
    }
}
