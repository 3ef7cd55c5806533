/*
 * Runs a tank-type zombie by overriding ZombieBehaviour callbacks for getting stuck, hitting
 * walls, attacking, landing and mutation effects. A Runner effect turns on a dash. EnableDash
 * switches the default speed to Run and mutes senses, StartDash starts a timer and spawns a
 * breaker object, and FixedUpdate ends the dash once the timer finishes. On the ground it plays a
 * stop animation; in the air it calls AfterDash directly. Hitting a wall or landing while
 * decelerating also ends the dash. On pooled despawn, ResetTankBehaviour stops the timer, clears
 * deceleration and returns the breaker and attack trigger to the pool.
 */
using System;
using UnityEngine;
using Rotorz.Tile;

[RequireComponent(typeof(TankAnimationController))]
public class TankBehaviour : ZombieBehaviour {
    /// <summary>
    /// Layer mask with only bit 15 set, used by the raycasts in IsStuckDestructible.
    /// </summary>
    private static LayerMask walls = 1 << 15;
    [NonSerialized]
    public Trigger AttackTrigger;
    [NonSerialized]
    public TankMutation TankMutation;

    [NonSerialized]
    private GameObject dashBreaker;
    protected TankAnimationController TankAnimation;
    private Timer dashTimer;

    public override void OnMutationStart(CharacterMutation mutation, bool playAnimation) {
        base.OnMutationStart(mutation, playAnimation);

        // The cast yields null when the transformation is another type, and StopJump, TankScream,
        // StartDash and the sacrifice and boomer effects read this field later.
        TankMutation = Mutation.Transformation as TankMutation;
        DefaultAttackRange = Attacker.AttackRange;
    }

    protected override void OnAwake() {
        base.OnAwake();
        TankAnimation = AnimationController as TankAnimationController;
    }

    public override void InitializeDefaultSpeed() {
        if (Mover == null) {
            return;
        }

        // Walk is the resting pace; EnableDash switches DefaultSpeed between Walk and Run.
        DefaultSpeed = MoveSpeed.Walk;
    }

    public override void OnSpawn(Parameters param) {}

    public override void SetStatic() {
        base.SetStatic();

        // The base call can leave the zombie non-static, so the static animation plays only when
        // it really became static.
        if (!IsStatic) {
            return;
        }

        TankAnimation.PlayStatic();
    }

    public override void UnsetStatic() {
        base.UnsetStatic();
        Unfreeze();
        IgnoredByAttacker(false);
        EnableSenses(true);
    }

    public override void OnStuck() {
        if (Frozen) {
            return;
        }

        // The rays start one unit behind the zombie along its local right axis and reach 1.75
        // units, so at x=10 facing +x they cover x=9 to x=10.75.
        var moveDirection = transform.TransformDirection(Vector3.right);
        var origin = transform.position - moveDirection;

        // If any of the four rays at different heights hits a destructible tile, the tank stops
        // and targets its own transform, which is the self-attack case handled in OnTargetAcquired
        // and OnAttackHit.
        if (IsStuckDestructible(origin + Vector3.up * 0.5f, moveDirection) ||
            IsStuckDestructible(origin + Vector3.up * 1.5f, moveDirection) ||
            IsStuckDestructible(origin + Vector3.up * MinLandingVelocity, moveDirection) ||
            IsStuckDestructible(origin + Vector3.up * 3.5f, moveDirection)) {
            Mover.Stop();

            Attacker.SetTarget(transform);
            return;
        }

        // With nothing destructible ahead, it turns around by moving along its inverted
        // orientation with speed None.
        Mover.Move(Vectors.Invert(Mover.Orientation), MoveSpeed.None);
    }

    public override void OnHitWall(Vector2 normal) {
        // During a dash, an airborne tank loses its velocity, falls and is pushed out along the
        // wall normal. A grounded tank snaps its position, ends the dash and plays the stop
        // animation.
        if (Mutation.EffectType == MutationType.Run) {
            if (!Mover.IsGrounded) {
                Mover.ResetVelocity();
                Mover.Fall();
                Body.AddForce(normal, ForceMode2D.Impulse);

                return;
            }

            Mover.SnapHorizontalPosition();

            EnableDash(false);
            EnableSenses(false);

            TankAnimation.PlayDashStop(true);

            return;
        }

        base.OnHitWall(normal);
    }

    private bool IsStuckDestructible(Vector2 origin, Vector2 direction) {
        // The cast writes into the shared DetectionHelper.CastCheck buffer and only the first hit
        // is read. The hit collider's position is mapped to the nearest tile, which counts only if
        // it exists, is not empty and carries the Destructible flag.
        if (Physics2D.RaycastNonAlloc(origin, direction, DetectionHelper.CastCheck, 1.75f, walls) > 0) {
            var tileData = GameManager.Instance.GameplayTiles.GetTileOrNull(GameManager.Instance.GameplayTiles.ClosestTileIndexFromWorld(DetectionHelper.CastCheck[0].collider.transform.position));

            return tileData != null && !tileData.Empty && tileData.GetUserFlag(Tile.UserFlag.Destructible);
        }

        return false;
    }

    public override void OnTargetAcquired() {
        if (Frozen) {
            return;
        }

        // Only a self-attack starts at once here.
        if (Attacker.IsSelfAttack()) {
            Attacker.StartAttack();
        }
    }

    public override void OnAttackHit() {
        if (Frozen) {
            return;
        }

        // A self-attack fires the attack trigger manually and deals 10% of Damage to its own
        // SelfTarget, so Damage 50 deals 5.
        if (Attacker.IsSelfAttack()) {
            AttackTrigger.StartManualTrigger();
            Attacker.ApplyDamage(Attacker.SelfTarget, Attacker.Damage * 0.1f, 0.0f);
            return;
        }

        Attacker.AttackHit();
    }

    public override void OnAttackStop() {
        if (Frozen) {
            return;
        }

        // The target is dropped after a self-attack or when none remains; the tank then re-aims
        // and resumes its default speed.
        if (Attacker.IsSelfAttack() || !Attacker.HasTarget()) {
            Attacker.RemoveTarget();
        }

        Attacker.Aim();
        Mover.Move(DefaultSpeed);
    }

    public override void OnHitGround(float velocity) {
        // An exploding tank skips landing entirely, including fall damage.
        if (Exploding) {
            return;
        }

        Unfreeze();

        ApplyFallDamage(velocity);

        if (Health.IsDead) {
            return;
        }

        // A Jump landing stops with senses off, a Run landing keeps dashing unless decelerating, a
        // decelerating landing ends the dash, and any other landing stops with senses on.
        if (Mutation.EffectType == MutationType.Jump) {
            EnableSenses(false);
            Mover.Stop();
            return;
        }

        if (Mutation.EffectType == MutationType.Run && !Decelerating) {
            return;
        }

        if (Decelerating) {
            StopDash();
            return;
        }

        EnableSenses(true);
        Mover.Stop();
    }

    public override void AfterHitGround() {
        // Senses stay off while the dash effect is active.
        if (Mutation.EffectType != MutationType.Run) {
            EnableSenses(true);
        }

        Mover.Move(DefaultSpeed, true);
    }

    protected override void CancelClimb() {
        ZombieAnimation.ResetStepping();
        Mover.Fall();
    }

    public override void StopJump() {
        base.StopJump();
        // The end of each jump spawns the tank's jump explosion at its position.
        TankMutation.TankJumpExplosion.CreateGameObject(transform);
    }

    public override void StartSpit() {}

    public override void OnSpit() {
        SpitMutation.Tank.LaunchProjectile(transform);
    }

    public override void OnDamage(Parameters lastDamages = null) {
        if (Frozen) {
            return;
        }

        // Under the Explode effect any damage kills. The attacker transform and damage type come
        // from lastDamages, and the kill is credited to the assailant's SelfTarget.
        if (Mutation.EffectType == MutationType.Explode) {
            Assailant = lastDamages.GetValue<Transform>("Attacker").GetComponentInChildren<Attacker>();
            var type = lastDamages.GetValue<DamageType>("DamageType");

            Health.Kill(Assailant.SelfTarget, type);
        }
    }

    public override void ApplyScreamerEffect(ScreamerMutation mutation) {
        // Freeze makes every Frozen check in this class return early until UnsetStatic or
        // OnHitGround calls Unfreeze.
        Freeze();
        EnableSenses(false);
        Attacker.RemoveTarget();
        Mover.Stop();
    }

    public override void ApplySacrificeEffect(SacrificeMutation mutation) {
        Sacrifice(TankMutation.DnaGain);
    }

    public override void ApplyBoomerEffect(BoomerMutation mutation) {
        AlertExplosion(mutation);
        Explode(TankMutation.Explosion);
    }

    public override void ApplyRunnerEffect(RunnerMutation mutation) {
        EnableDash(true);
        TankAnimation.PlayDashStart();
    }

    public void TankScream() {
        var detection = TankMutation.TankScream.CreateGameObject(transform).GetComponent<BoxDetection>();

        detection.Origin = Vision.transform;
        detection.CheckObstaclesOrigin = Vision.transform;
        // This places the box ahead of the tank: half its width plus 0.5 along the facing
        // direction, so a width of 6 gives an offset of 3.5.
        detection.Offset = transform.TransformDirection(new Vector3(TankMutation.TankScreamSize.x / 2.0f + 0.5f, 0, 0));
        detection.Size = TankMutation.TankScreamSize;
    }

    public void DashSlide() {
        // FixedUpdate then decelerates the dash toward None, and the next landing ends it through
        // StopDash.
        Decelerating = true;
    }

    public void StartDash() {
        // FixedUpdate polls this timer to end the dash.
        dashTimer.Start(TankMutation.DashDuration);

        // DefaultSpeed is Run here because EnableDash(true) set it.
        Mover.SetSpeed(DefaultSpeed, false);
        dashBreaker = TankMutation.SpawnDashBreaker(this, new Vector2(2.25f, 2.9f), new Vector2(0.7f, 1.5f));
    }

    public void StopDash() {
        Mutation.CancelEffect();
        EnableDash(false);
    }

    public override void CancelRunnerEffect() {
        EnableDash(false);
    }

    public override void OnFall() {
        if (Mutation.EffectType == MutationType.Run) {
            IgnoredByAttacker(false);
            return;
        }

        base.OnFall();
    }

    public override void AfterStepping(bool move) {
        EnableSenses(true);

        if (!move) {
            return;
        }

        Mover.Move(MoveSpeed.None, true);

        // After a step, a ray cast from 1.2 units above down 1.5 units snaps the tank onto the
        // ground, so from y=5 it searches y=6.2 to 4.7.
        if (Physics2D.RaycastNonAlloc(transform.position + Vector3.up * 1.2f, Vector2.down, DetectionHelper.CastCheck, 1.5f, Mover.GroundLayers) > 0) {
            transform.position = DetectionHelper.CastCheck[0].point;
        }

        Mover.IsGrounded = true;
    }

    public void AfterDash() {
        Mutation.CancelEffect();
        EnableDash(false);
        Mover.Move(DefaultSpeed);
    }

    /// <summary>
    /// Starting the dash and every way of ending it share this reset: stop the mover, invert
    /// senses, pick the speed, stop the timer and clear deceleration.
    /// </summary>
    private void EnableDash(bool state) {
        Mover.Stop();

        EnableSenses(!state);

        DefaultSpeed = state ? MoveSpeed.Run : MoveSpeed.Walk;
        dashTimer.Stop();

        Decelerating = false;

        if (!state) {
            DespawnDashBreaker();
        }
    }

    private void FixedUpdate() {
        switch (Mutation.EffectType) {
            case MutationType.Run:
                if (Decelerating) {
                    Mover.DecelerateTo(MoveSpeed.None, 6.5f);
                }

                // Expiry waits while the tank is stepping. Stopping the timer keeps the next tick
                // from handling it again.
                if (dashTimer.IsComplete() && Mover.State != MoveableState.Stepping) {
                    dashTimer.Stop();

                    if (Mover.IsGrounded) {
                        TankAnimation.PlayDashStop(false);
                    } else {
                        AfterDash();
                    }
                }

                break;
        }
    }

    private void DespawnDashBreaker() {
        // The null check lets both EnableDash(false) and the reset call this safely more than
        // once.
        if (dashBreaker != null) {
            GamePoolManager.Instance.Despawn(dashBreaker.transform);
            dashBreaker = null;
        }
    }

    void OnDespawned() {
        // The pool calls this on despawn to restore saved state through ResetTankBehaviour.
        this.Reset<ResetTankBehaviour, TankBehaviour>(this);
    }

    public override BaseComponent.IResetComponent<BaseComponent> Save() {
        var reset = new ResetTankBehaviour();
        reset.Save(this);
        return reset;
    }

    protected class ResetTankBehaviour : ResetZombieBehaviour, IResetComponent<TankBehaviour> {
        public void Save(TankBehaviour component) {
            base.Save(component);
        }

        public void Reset(TankBehaviour component) {
            base.Reset(component);

            // Clearing the mutation reference makes OnMutationStart assign it again on the next
            // use.
            component.TankMutation = null;

            component.dashTimer.Stop();
            component.Decelerating = false;

            component.DespawnDashBreaker();

            // The attack trigger is returned to the pool so a respawned tank does not keep a stale
            // one.
            if (component.AttackTrigger != null) {
                GamePoolManager.Instance.Despawn(component.AttackTrigger.transform);
                component.AttackTrigger = null;
            }
        }
    }
}
