/*
 * Drives a regular zombie's sprite animations and links them to its behaviour. Initialize caches
 * clip settings from the shared animation set, picking some single clips by SharedAnimIndex, and
 * registers end and event callbacks that hand control back to the behaviour. After
 * deserialization, a static zombie is tinted, layered and posed with its static clip, and OnWakeUp
 * later plays the matching wake-up clip. OverrideMemberUi replaces the editor field for the static
 * clip with a list choice. On despawn, the reset restores the sprite color captured by Save.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using UnityEngine;
using SOLVAZO.LevelEditor;

/// <summary>
/// Inherited from CharacterAnimationController
/// Manager of all the zombies animations
/// </summary>
[SerializeInEditor("Animations", true, false, false)]
public sealed class ZombieAnimationController : CharacterAnimationController<ZombieBehaviour, ZombieAsset>, IDeserializable, IEditorOverride
{
    /// <summary>
    /// Name of the clip a static zombie holds. It is picked from the editor list and set to null
    /// after deserialization when the zombie is not static.
    /// </summary>
    [SerializeInEditor("Static Animation", true, false, false)]
    private string staticAnimation;

    /// <summary>
    /// Derived from staticAnimation in OnGameObjectDeserialized and played by OnWakeUp. It is only
    /// assigned for static zombies.
    /// </summary>
    private string staticWakeUpAnimation;

    [SerializeField]
    public Color staticColor;

    [SerializeField]
    private Color glowColor;

    /// <summary>
    /// Single clips chosen by SharedAnimIndex, so zombies sharing an index use the same decelerate
    /// and reborn variant.
    /// </summary>
    private tk2dSpriteAnimationClip decelerate;
    private tk2dSpriteAnimationClip reborn;

    private AnimationSettings jump;
    private AnimationSettings explode;
    private AnimationSettings sacrifice;
    private AnimationSettings spitAim;
    private AnimationSettings spit;
    private AnimationSettings contaminated;
    private AnimationSettings attackSprint;
    private AnimationSettings attack;
    private AnimationSettings attackProp;

    private AnimationSettings scream;
    private AnimationSettings jumpFall;

    /// <summary>
    /// Editor list of static clip names. It is shared by all instances and built on first use in
    /// OverrideMemberUi.
    /// </summary>
    private static List<string> staticAnimations;

    public override void Initialize()
    {
        // Unlike the tank, base.Initialize runs before the CanExecute check, so the base setup
        // happens even when the rest is skipped.
        base.Initialize();

        if (!CanExecute)
            return;

        this.CurrentAnimationAsset = SharedAsset.Animations;

        this.InitializeAnimations(this.CurrentAnimationAsset);

        decelerate = GetAnimationClipAt(CurrentAnimationAsset[Animations.Decelerate], SharedAnimIndex, null);
        reborn = GetAnimationClipAt(CurrentAnimationAsset[Animations.Reborn], SharedAnimIndex, null);

        jump = CurrentAnimationAsset[Animations.Jump];
        attackSprint = CurrentAnimationAsset[Animations.AttackSprint];
        explode = CurrentAnimationAsset[Animations.Explode];
        sacrifice = CurrentAnimationAsset[Animations.Sacrifice];
        spit = CurrentAnimationAsset[Animations.Spit];
        spitAim = CurrentAnimationAsset[Animations.SpitAim];
        contaminated = CurrentAnimationAsset[Animations.ContaminationRise];
        attack = CurrentAnimationAsset[Animations.Attack];
        attackProp = CurrentAnimationAsset[Animations.AttackProp];
        scream = CurrentAnimationAsset[Animations.Scream];
        jumpFall = CurrentAnimationAsset[Animations.JumpFall];

        // End callbacks. Landing from a sprint completes the landing in the behaviour, and explode
        // and sacrifice kill with different damage types. Decelerate stops running, a sprint
        // step-over reports AfterStepping(true), and the sprint attack ends the attack when its
        // clip finishes.
        this.EventHandler.RegisterEndEvent(FallLandingSprint, AfterHitGround, false);
        this.EventHandler.RegisterEndEvent(explode, () => this.Behaviour.Health.Kill(null, DamageType.None, true, null), false);
        this.EventHandler.RegisterEndEvent(sacrifice, () => this.Behaviour.Health.Kill(null, DamageType.Sacrifice, true, null), false);
        this.EventHandler.RegisterEndEvent(decelerate, this.Behaviour.StopRunning, false);
        this.EventHandler.RegisterEndEvent(StepoverSprint, () => Behaviour.Character.AfterStepping(true), false);
        this.EventHandler.RegisterEndEvent(spit, Behaviour.Character.StopSpit, true);
        this.EventHandler.RegisterEndEvent(attackSprint, OnAttackStop, false);

        this.EventHandler.RegisterTriggerEvent("step", OnRunStep, false);
        this.EventHandler.RegisterTriggerEvent("attack_hit", OnAttackHit, false);
        this.EventHandler.RegisterTriggerEvent("attack_stop", OnAttackStop, false);
        // The wake_up event, not OnWakeUp, calls Behaviour.AfterWakeUp, so the behaviour resumes
        // only when the wake-up clip raises that event.
        this.EventHandler.RegisterTriggerEvent("wake_up", AfterWakeUp, false);
        this.EventHandler.RegisterTriggerEvent("spit", Behaviour.Character.OnSpit, false);
        this.EventHandler.RegisterTriggerEvent("on_explode", Behaviour.OnExplode, false);
    }

    public void OnDeserialized()
    {
    }

    /// <summary>
    /// A static zombie gets staticColor at once (duration 0), the Static Zombie layer and its
    /// static clip. The wake-up name is derived from that clip: "sit" with SharedAnimIndex 2 gives
    /// "sit_wake_up_3". Glow is applied last, so a glowing static zombie shows glowColor rather
    /// than staticColor.
    /// </summary>
    public void OnGameObjectDeserialized()
    {
        if (!CanExecute)
            return;

        if (Behaviour.IsStatic)
        {
            SetSpriteColor(staticColor, 0f, null, false);
            Animator.Renderer.sortingLayerName = "Static Zombie";
            ForcePlay(staticAnimation, null, false, true, true);
            staticWakeUpAnimation = string.Concat(staticAnimation, "_wake_up_", SharedAnimIndex + 1);
        }
        else
        {
            staticAnimation = null;
        }

        if (Behaviour.Glow)
        {
            Behaviour.Highlight.DefaultColor = glowColor;
            SetSpriteColor(glowColor, 0f, null, false);
        }
    }

    private void AfterWakeUp()
    {
        Behaviour.AfterWakeUp();
    }

    private void OnRunStep()
    {
    }

    /// <summary>
    /// Picks the spawn clip from param in a fixed order and checks only the first key present:
    /// spawn_animations, then reborn, then contaminated. For example, a param with reborn set to
    /// false and contaminated set to true plays the default Spawn clip. Each path registers
    /// AfterSpawn, which calls SpawnComplete, at the chosen clip's end.
    /// </summary>
    public override void OnSpawn(Parameters param)
    {
        tk2dSpriteAnimationClip clip = Spawn;

        if (param != null)
        {
            // The array of clip names is narrowed to one clip by SharedAnimIndex.
            if (param.ContainsKey("spawn_animations"))
                clip = GetAnimationClipAt(param.GetValue<string[]>("spawn_animations"), SharedAnimIndex, null);
            else if (param.ContainsKey("reborn"))
            {
                if (param.GetValue<bool>("reborn"))
                    clip = reborn;
            }
            else if (param.ContainsKey("contaminated"))
            {
                if (param.GetValue<bool>("contaminated"))
                {
                    // The contamination rise is a settings object rather than a single clip, so it
                    // registers and plays here and returns before the shared path.
                    EventHandler.RegisterEndEvent(contaminated, AfterSpawn, false);
                    ForcePlay(contaminated, null, false, false, true);
                    return;
                }
            }
        }

        EventHandler.RegisterEndEvent(clip, AfterSpawn, false);
        ForcePlay(clip, null, false, false);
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

    public void PlayStand()
    {
        Play(Stand, null, false);
    }

    public override void StartJump()
    {
        Play(jump, null, false);
    }

    public override void JumpFall()
    {
        if (Behaviour.Exploding)
            return;

        Play(jumpFall, null, false);
    }

    public override void OnScared()
    {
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

    /// <summary>
    /// The decelerate clip's end callback calls Behaviour.StopRunning.
    /// </summary>
    public void PlayRunnerStop()
    {
        ForcePlay(decelerate, null, false);
    }

    /// <summary>
    /// Only Frozen blocks a speed change here; the tank also blocks while decelerating. Standing
    /// picks a random Stand variant.
    /// </summary>
    public override void OnSpeedChange()
    {
        if (this.Behaviour.Frozen)
            return;

        switch (this.Behaviour.Mover.CurrentSpeed)
        {
            case MoveSpeed.None:
                this.Play(this.CurrentAnimationAsset[Animations.Stand].GetRandom(), null, true, true);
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

    public override void OnMutationStart(CharacterMutation mutation, bool playAnimation)
    {
    }

    public override void ApplyMutationEffect(CharacterMutation mutation)
    {
        if (mutation == null)
            return;

        switch (mutation.Type)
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
        Behaviour.AfterHitGround();
    }

    public override void AfterSpawn()
    {
        Behaviour.SpawnComplete();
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

    /// <summary>
    /// Only static zombies wake. A glowing zombie keeps its glow tint, while others fade to white
    /// over 0.5. The wake-up clip plays and the static flag clears at once, but AfterWakeUp waits
    /// for the clip's wake_up event.
    /// </summary>
    public override void OnWakeUp(GameObject waker)
    {
        if (!Behaviour.IsStatic)
            return;

        if (!Behaviour.Glow)
            SetSpriteColor(Color.white, 0.5f, null, false);

        Animator.Renderer.sortingLayerName = "Zombie";

        ForcePlay(staticWakeUpAnimation, null, false, false, true);

        Behaviour.UnsetStatic();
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
        OnFall();
    }

    public override void OnMovingObject(bool onMovingObject)
    {
    }

    /// <summary>
    /// While sprinting and not decelerating, StepoverSprint plays, and its end callback reports
    /// AfterStepping(true). Any other case plays the plain Stepover.
    /// </summary>
    public override void OnStep()
    {
        if (Behaviour.Mover.CurrentSpeed == MoveSpeed.Sprint && !Behaviour.Decelerating)
            Play(StepoverSprint, null, false);
        else
            Play(Stepover, null, false);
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
    /// Stepping is reset before the fall clip is forced. While Exploding or Frozen is set, the
    /// current clip is kept.
    /// </summary>
    public override void OnFall()
    {
        if ((Behaviour.Exploding || Behaviour.Frozen))
            return;

        this.ResetStepping();
        ForcePlay(FallAnimation, null, false);
    }

    /// <summary>
    /// A zombie that moves on start and is not on a moving object lands into FallLandingSprint when
    /// its default speed is Sprint and it is not decelerating; that clip's end callback calls
    /// AfterHitGround. Otherwise such a zombie uses the base landing. Every other zombie plays
    /// FallLandingLow. Exploding skips all of this.
    /// </summary>
    public override void OnHitGround(float velocity)
    {
        if (Behaviour.Exploding)
            return;

        if (Behaviour.Mover.MoveOnStart && !Behaviour.Mover.OnMovingObject)
        {
            if (this.Behaviour.DefaultSpeed == MoveSpeed.Sprint && !Behaviour.Decelerating)
            {
                this.ResetStepping();
                this.Play(FallLandingSprint, null, false);
            }
            else
            {
                base.OnHitGround(velocity);
            }
        }
        else
        {
            this.ResetStepping();
            this.Play(FallLandingLow, null, false);
        }
    }

    /// <summary>
    /// While the Run or Explode mutation effect is active, the base damage handling is skipped
    /// entirely.
    /// </summary>
    public override void OnDamage(Parameters lastDamages = null)
    {
        if (Behaviour.Mutation.EffectType == MutationType.Run || Behaviour.Mutation.EffectType == MutationType.Explode)
            return;

        base.OnDamage(lastDamages);
    }

    /// <summary>
    /// Stepping is reset first. A null param skips the death animation and corpse, but the zombie
    /// is still handed to the pool.
    /// </summary>
    public override void OnDie(Parameters param = null)
    {
        this.ResetStepping();

        if (param != null)
        {
            var damageType = param.GetValue<DamageType>("DamageType");

            PlayDeath(CorpseType.Zombie, param.GetValue<Transform>("Attacker"), Behaviour.Character, damageType);
        }

        ComponentSingleton<GamePoolManager>.Instance.Despawn(transform);
    }

    public override void OnMagazineEmpty()
    {
    }

    public override void OnWeaponEmpty()
    {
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

    /// <summary>
    /// Without a target no attack clip plays. A sprint attack keeps the mover going, while prop
    /// attacks (Breakable tag) and regular attacks stop the mover first. attackSprint's end
    /// callback calls OnAttackStop.
    /// </summary>
    public override void OnAttack()
    {
        var target = Behaviour.Attacker.Target;

        if (target != null)
        {
            if (Behaviour.SprintAttack)
            {
                ForcePlay(attackSprint, null, false);
            }
            else if (target.HasAnyTags(Tag.Breakable))
            {
                this.Behaviour.Mover.Stop(false);
                ForcePlay(attackProp, null, false);
            }
            else
            {
                this.Behaviour.Mover.Stop(false);
                ForcePlay(attack, null, false);
            }
        }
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
    /// Handles only the staticAnimation member and returns false for every other member. The list
    /// is built once from library clips that are marked both usable in the level editor and static,
    /// then sorted by name. An unset staticAnimation defaults to the first entry. With an empty
    /// list no binder is created, but true is still returned.
    /// </summary>
    public bool OverrideMemberUi(SelectionMenu selectionMenu, EditorComponent component, MemberInfo member)
    {
        string name = member.Name;
        if (name == "staticAnimation")
        {
            if (staticAnimations == null)
            {
                ZombieAnimationController.staticAnimations = new List<string>();
                ZombieAnimationController.staticAnimations.AddRange(from c in AnimationLibrary.clips
                                                                    where c.useableInLevelEditor && c.staticAnimation
                                                                    select c.name);
                ZombieAnimationController.staticAnimations.Sort();
            }

            if (staticAnimations.Count > 0)
            {
                if (staticAnimation == null)
                {
                    staticAnimation = staticAnimations[0];
                }
                selectionMenu.InstantiateCustomBinder(selectionMenu.CustomBinders.IntStringList).BindStringListField(component, member, staticAnimations);
            }
            return true;
        }
        return false;
    }

    private void OnDespawned()
    {
        this.Reset<ResetZombieAnimationController, ZombieAnimationController>(this);
    }

    public override BaseComponent.IResetComponent<BaseComponent> Save()
    {
        var item = new ResetZombieAnimationController();
        item.Save(this);
        return item;
    }

    /// <summary>
    /// Captures the sprite color in Save and puts it back in Reset, undoing staticColor, glowColor
    /// or white tints applied during play.
    /// </summary>
    private class ResetZombieAnimationController : ResetCharacterAnimationController, BaseComponent.IResetComponent<ZombieAnimationController>
    {
        private Color defaultColor;

        public void Save(ZombieAnimationController component)
        {
            base.Save(component);
            this.defaultColor = component.Animator.Sprite.color;
        }

        public void Reset(ZombieAnimationController component)
        {
            base.Reset(component);
            component.Animator.Sprite.color = this.defaultColor;
        }
    }
}
