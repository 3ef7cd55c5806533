/*
 * Blocker variant of the zombie behaviour: once mutated into a blocker, it holds a BlockerEffect
 * and reacts to further mutation effects by spawning pooled effects and menus. OnMutationStart
 * caches the BlockerMutation, clears the frozen flag and turns the senses off. ApplyMutationEffect
 * then calls Block and ends with the base handling. Each Apply handler points BlockerEffect at the
 * effect held by the blocker mutation, wires it back to this behaviour and opens its own menu.
 * Cancel handlers restore the direction and orientation saved earlier and end in FinishEffect or
 * StopEffect. The nested reset class closes the menus and clears these references on despawn.
 */
using System;
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(BlockerAnimationController))]
public class BlockerBehaviour : ZombieBehaviour
{
    /// <summary>
    /// Set at runtime in OnMutationStart from Mutation.Transformation and cleared by the reset, so
    /// it is not serialized.
    /// </summary>
    [NonSerialized]
    public BlockerMutation BlockerMutation;

    private BlockerScreamEffect blockerScreamEffect;
    private RunMenu runMenu;
    private JumpMenu jumpMenu;
    private ScreamMenu screamMenu;
    
    public BlockerAnimationController BlockerAnimation { get; private set; }
    public BlockerEffect BlockerEffect { get; set; }
    public BlockerExplodeEffect BlockerExplodeEffect { get; set; }
    /// <summary>
    /// Direction of the blocker effect saved by ApplyJumpEffect and StartSpit; CancelJumpEffect and
    /// CancelSpitEffect write it back.
    /// </summary>
    private BlockerEffect.Direction previousRediction;

    protected override void OnAwake()
    {
        base.OnAwake();

        // The `as` cast leaves BlockerAnimation null when the assigned controller is of another
        // type.
        BlockerAnimation = AnimationController as BlockerAnimationController;
    }

    public override void OnMutationStart(CharacterMutation mutation, bool playAnimation)
    {
        base.OnMutationStart(mutation, playAnimation);
        // The `as` cast gives null when the transformation is not a BlockerMutation, and several
        // handlers below read this field.
        BlockerMutation = Mutation.Transformation as BlockerMutation;
        // The flag is cleared, and senses are switched off through EnableSenses so that attacking,
        // vision, climbing and the danger zone all stop.
        Freeze(false);
        EnableSenses(false);
    }

    public void Block()
    {
        // This needs BlockerEffect to be assigned beforehand; the reset sets it back to null.
        BlockerEffect.Block(true);
    }

    public bool IsBlocking
    {
        // True whenever a BlockerEffect reference is held, even while that effect is disabled
        // during a scream.
        get { return BlockerEffect != null; }
    }

    /// <summary>
    /// Left empty so that being stuck triggers nothing for a blocker.
    /// </summary>
    public override void OnStuck()
    {
    }

    public override void ApplyMutationEffect(CharacterMutation mutation)
    {
        // A null mutation does nothing: there is no Block call and no base handling.
        if (mutation == null)
        {
            return;
        }

        Block();

        // A sacrifice closes any open menus before the base handling runs.
        if (mutation.Type == MutationType.Sacrifice)
        {
            CloseMenus();
        }

        base.ApplyMutationEffect(mutation);
    }

    public override void ApplyBoomerEffect(BoomerMutation mutation)
    {
        AlertExplosion(mutation);
        // This calls the base overload that takes the blocker mutation's explosion data, not the
        // parameterless Explode below.
        Explode(BlockerMutation.Explosion);
    }

    public override void ApplySacrificeEffect(SacrificeMutation mutation)
    {
        // The DNA gain comes from the current transformation, not from the sacrifice mutation that
        // is passed in.
        Sacrifice(Mutation.Transformation.DnaGain);
    }

    public void Explode()
    {
        // The body is made kinematic so physics stops moving it while the explode animation plays;
        // OnExploded then kills the character through Health.
        Body.isKinematic = true;
        BlockerAnimation.Explode();
    }

    public void OnExploded()
    {
        Health.Kill();
    }

    public override void ApplyRunnerEffect(RunnerMutation mutation)
    {
        // This is a direct cast, so it throws InvalidCastException if the transformation is not a
        // BlockerMutation.
        var blockerMutation = (BlockerMutation) Mutation.Transformation;
        // The position is set on the effect held before the swap on the next line, which then
        // installs the mutation's effect and links it back to this behaviour and mutation.
        BlockerEffect.transform.localPosition = blockerMutation.RunPosition;
        BlockerEffect = blockerMutation.BlockerEffect;
        BlockerEffect.BlockerBehaviour = this;
        BlockerEffect.BlockerMutation = blockerMutation;
        // TargetMutation is a fresh instance of the runner mutation's type, built by the
        // MutationSelector.
        BlockerEffect.TargetMutation = ComponentSingleton<MutationSelector>.Instance.InstantiateMutation(mutation.Type);
        (BlockerEffect.Detection as BoxDetection).Size = blockerMutation.RunRedirectSize;
        // The run menu is spawned from the pool with no parent and is closed later by CloseMenus.
        var go = ComponentSingleton<GamePoolManager>.Instance.Spawn(blockerMutation.RunMenuPrefab);
        runMenu = go.GetComponent<RunMenu>();
        runMenu.Open(blockerMutation, this);
        // This goes through Character, so both the behaviour and the animation controller
        // recompute speed.
        Character.OnSpeedChange();
    }

    public override void ApplyScreamerEffect(ScreamerMutation mutation)
    {
        BlockerEffect = BlockerMutation.BlockerEffect;
        BlockerEffect.BlockerMutation = BlockerMutation;
        BlockerEffect.BlockerBehaviour = this;
        // The effect and its trigger are disabled for the scream; CancelScreamEffect enables both
        // again.
        BlockerEffect.enabled = false;
        BlockerEffect.GetComponent<Trigger>().enabled = false;

        // The scream effect is spawned as a child of this transform and its local position is
        // zeroed, so it is centred on the blocker.
        var go = ComponentSingleton<GamePoolManager>.Instance.Spawn(BlockerMutation.ScreamPrefab, transform);
        blockerScreamEffect = go.GetComponent<BlockerScreamEffect>();
        blockerScreamEffect.transform.localPosition = Vector3.zero;
        blockerScreamEffect.StartEffect(BlockerMutation.OrbitRadius, BlockerMutation.Scream, Character);
        var menuGo = ComponentSingleton<GamePoolManager>.Instance.Spawn(BlockerMutation.ScreamMenuPrefab);
        screamMenu = menuGo.GetComponent<ScreamMenu>();
        screamMenu.Open(BlockerMutation, this);
    }

    public override void ApplyJumpEffect(JumpMutation mutation)
    {
        var blockerMutation = (BlockerMutation) Mutation.Transformation;
        // Direction and orientation are saved before the jump changes them, so CancelJumpEffect
        // can restore both.
        previousRediction = BlockerEffect.CurrentDirection;
        BeforeSpitOrientation = Mover.Orientation;
        BlockerEffect.transform.localPosition = blockerMutation.JumpPosition;
        BlockerEffect = BlockerMutation.BlockerEffect;
        BlockerEffect.BlockerMutation = BlockerMutation;
        BlockerEffect.BlockerBehaviour = this;
        var go = ComponentSingleton<GamePoolManager>.Instance.Spawn(BlockerMutation.JumpMenuPrefab);
        jumpMenu = go.GetComponent<JumpMenu>();
        jumpMenu.Open(BlockerMutation, this);
        Character.OnSpeedChange();
    }

    public void ApplyJumpVelocity(Vector2 velocity)
    {
        // This creates a new mutation of the current effect's type, stores it as TargetMutation
        // and casts it to JumpMutation; the cast throws if that type is not a jump.
        var jumpMutation = (JumpMutation) (BlockerEffect.TargetMutation = ComponentSingleton<MutationSelector>.Instance.InstantiateMutation(this.Mutation.Effect.Type));

        // A non-negative x counts as right; a negative x is mirrored so StartVelocity.x is never
        // negative. For example, (-3, 5) gives Left with a start velocity of (3, 5), and (0, 4)
        // gives Right with (0, 4).
        if (velocity.x >= 0)
        {
            BlockerEffect.SetDirection(BlockerEffect.Direction.Right);
            jumpMutation.StartVelocity = velocity;
        }
        else
        {
            BlockerEffect.SetDirection(BlockerEffect.Direction.Left);
            jumpMutation.StartVelocity = new Vector2(-velocity.x, velocity.y);
        }
    }

    protected override void OpenSpitMenu()
    {
        // Redirect stays off while the spit menu is open; FinishEffect turns it back on.
        BlockerEffect.Redirect = false;
        BeforeSpitOrientation = Mover.Orientation;
        // The spit menu is parented to the HUD's screen-space canvas.
        var go = ComponentSingleton<GamePoolManager>.Instance.Spawn(SpitMutation.Overlord.SpitMenuPrefab, ComponentSingleton<GameHud>.Instance.ScreenSpaceCanvas.transform);
        SpitMenu = go.GetComponent<SpitMenu>();
        SpitMenu.Open(this);
    }

    public override void StartSpit()
    {
        // Only the direction is saved here, because OpenSpitMenu has already saved the
        // orientation.
        previousRediction = BlockerEffect.CurrentDirection;
    }

    public override void OnSpit()
    {
        Freeze(false);
        SpitMutation.Overlord.LaunchProjectile(transform);
    }

    public override void StopSpit()
    {
        base.StopSpit();
        // The effect is finished first, and then the mover is frozen so the blocker stays where it
        // is.
        FinishEffect();
        Mover.Freeze(true);
    }

    public override void CancelRunnerEffect()
    {
        // A runner cancel goes through StopEffect, which also restores the detection size that
        // ApplyRunnerEffect widened.
        StopEffect();
    }

    public override void CancelScreamEffect()
    {
        // Menus are closed and the effect and trigger disabled by ApplyScreamerEffect are enabled
        // again before the scream effect stops.
        CloseMenus();
        BlockerEffect.enabled = true;
        BlockerEffect.Trigger.enabled = true;
        blockerScreamEffect.StopEffect();
        BlockerAnimation.CancelPreventOtherAnimation(null);
        // FinishEffect is used here instead of StopEffect, so the detection size is left
        // unchanged.
        FinishEffect();
    }

    public override void CancelJumpEffect()
    {
        // Orientation and direction come from the values saved in ApplyJumpEffect.
        Mover.Orientation = BeforeSpitOrientation;
        BlockerEffect.CurrentDirection = previousRediction;
        StopEffect();
    }

    public override void CancelSpitEffect()
    {
        // Orientation comes from OpenSpitMenu and direction from StartSpit.
        Mover.Orientation = BeforeSpitOrientation;
        BlockerEffect.CurrentDirection = previousRediction;
        StopEffect();
    }

    /// <summary>
    /// Each menu is closed once and its reference is nulled, so a second call closes nothing.
    /// </summary>
    private void CloseMenus()
    {
        if (runMenu != null)
        {
            runMenu.Close();
            runMenu = null;
        }

        if (screamMenu != null)
        {
            screamMenu.Close();
            screamMenu = null;
        }

        if (jumpMenu != null)
        {
            jumpMenu.Close();
            jumpMenu = null;
        }

        if (SpitMenu != null)
        {
            SpitMenu.Close();
            SpitMenu = null;
        }
    }

    public void StopEffect()
    {
        // StopEffect is FinishEffect plus a reset of the detection box to BlockerRedirectSize plus
        // closing every menu.
        FinishEffect();

        (BlockerEffect.Detection as BoxDetection).Size = BlockerMutation.BlockerRedirectSize;
        CloseMenus();
    }

    private void FinishEffect()
    {
        // Redirect is turned back on, the target mutation is dropped, the mutation effect is
        // cancelled and speed is recomputed on both behaviour and animation.
        BlockerEffect.Redirect = true;
        BlockerEffect.TargetMutation = null;
        Mutation.CancelEffect();
        Character.OnSpeedChange();
    }

    public override void EnableSenses(bool state)
    {
        SensesEnabled = state;

        // The target is dropped whether senses are being enabled or disabled.
        Attacker.RemoveTarget();

        Climber.Enable(state);
        Attacker.enabled = state;
        Vision.enabled = state;
        DangerZone.enabled = state;
    }

    /// <summary>
    /// Left empty so landing triggers no reaction.
    /// </summary>
    public override void OnHitGround(float velocity)
    {
    }

    public override void OnDamage(Parameters lastDamages = null)
    {
        // Damage is ignored by a blocker.
        return;
    }

    public override void OnDie(Parameters param = null)
    {
        // The mutation effect is cancelled before the base death handling, and menus are closed
        // after it.
        CancelMutationEffect();
        base.OnDie(param);
        CloseMenus();
    }

    public override void AfterHitGround()
    {
    }

    private void OnDespawned()
    {
        Reset<ResetBlockerBehaviour, BlockerBehaviour>(this);
    }

    public override IResetComponent<BaseComponent> Save()
    {
        var save = new ResetBlockerBehaviour();
        save.Save(this);
        return save;
    }

    protected class ResetBlockerBehaviour : ResetZombieBehaviour,
        IResetComponent<BlockerBehaviour>
    {
        public void Save(BlockerBehaviour component)
        {
            base.Save(component);
        }

        public void Reset(BlockerBehaviour component)
        {
            base.Reset(component);
            // Menus are closed while their references are still set, and only then are all effect
            // and menu references cleared.
            component.CloseMenus();
            component.BlockerEffect = null;
            component.runMenu = null;
            component.blockerScreamEffect = null;
            component.screamMenu = null;
            component.SpitMenu = null;
            component.BlockerMutation = null;

            // A set explode effect means the Zombie tag is added back before the reference is
            // cleared.
            if (component.BlockerExplodeEffect != null)
            {
                component.Tags.AddTags(Tag.Zombie);
                component.BlockerExplodeEffect = null;
            }
        }
    }
}
