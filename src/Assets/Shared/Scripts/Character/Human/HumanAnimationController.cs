/*
 * Drives a human character's body and icon animations from the character event callbacks.
 * Initialize sets up animations from the current asset, gives the icon animator the same library
 * with its renderer off, and ties the end of "alert" and the "attack_hit" trigger to the
 * behaviour. Movement, alert, attack and death callbacks map to named clips, while many callbacks
 * have empty bodies. A second animator plays alert and scared icons over the body; OnScreamEnd,
 * PlayAlertEnd and OnDie disable its renderer.
 */
using UnityEngine;

public class HumanAnimationController : CharacterAnimationController<HumanBehaviour, HumanAsset> {
    [SerializeField]
    private SpriteAnimator iconAnimator;

    [SerializeField]
    private Transform laserAnchor;

    public SpriteAnimator IconAnimator {
        get { return iconAnimator; }
    }

    public Transform LaserAnchor {
        get { return laserAnchor; }
    }

    public override void Initialize() {
        base.Initialize();

        // When the base set-up reports it cannot execute, the animations, icon library and event
        // handlers below stay unset.
        if (!CanExecute) {
            return;
        }

        InitializeAnimations(CurrentAnimationAsset);
        IconAnimator.Library = AnimationLibrary;
        // The icon starts hidden; PlayIcon plays clips on it.
        IconAnimator.Renderer.enabled = false;
        // Binds the end of the alert clip and the attack_hit frame trigger to the behaviour's
        // handlers.
        EventHandler.RegisterEndEvent("alert", Behaviour.HandleAlert, false);
        EventHandler.RegisterTriggerEvent("attack_hit", Behaviour.OnAttackHit, false);
    }

    public override void OnSacrificeStart() {
    }

    public override void OnSpawn(Parameters param = null) {
        PlayStand();
    }

    public override void PlayTurn() {
        ForcePlay("turn", null, false, false, true);
    }

    public override void PlayRandomIdle() {
        PlayStand();
    }

    public override void OnScreamStart(Vector3 screamPosition) {
    }

    public override void OnScreamEnd() {
        IconAnimator.Renderer.enabled = false;
        PlayStand();
        Behaviour.OnScreamEnd();
    }

    public override void OnScared() {
        PlayIcon("scared");
    }

    public override void OnDirectionChange() {
        // A direction change picks the clip the same way a speed change does.
        OnSpeedChange();
    }

    public override void OnSpeedChange() {
        // A frozen character keeps whatever clip is playing.
        if (Behaviour.Frozen) {
            return;
        }

        // Picks stand, walk, run or sprint from the mover's current speed; any other value plays
        // nothing.
        switch (Behaviour.Mover.CurrentSpeed) {
            case MoveSpeed.None:
                PlayStand();
                break;
            case MoveSpeed.Walk:
                Play(Walk, null, false, true);
                break;
            case MoveSpeed.Run:
                Play(Run, null, false, true);
                break;
            case MoveSpeed.Sprint:
                Play(Sprint, null, false, true);
                break;
        }
    }

    public override void OnMagazineEmpty() {
    }

    public override void OnWeaponEmpty() {
    }

    public override void OnStuck() {
    }

    public override void OnImminentFall() {
    }

    public override void OnFall() {
        // A frozen character gets no fall clip and keeps its stepping state.
        if (Behaviour.Frozen)
            return;

        ResetStepping();
        ForcePlay(FallAnimation, null, false);
    }

    public override void OnApplyForce() {
    }

    public override void OnMovingObject(bool onMovingObject) {
    }

    public override void OnStep() {
    }

    public override void OnClimb() {
    }

    public override void OnStartClimbing() {
    }

    public override void CanClimbWall() {
    }

    public override void CannotClimbWall() {
    }

    public override void CanStepOverWall() {
    }

    public override void OnInteractNearby(GameObject interact) {
    }

    public override void OnVision(GameObject target) {
    }

    public override void OnVisionLost(GameObject target) {
    }

    public override void OnDanger(GameObject dangerGo) {
    }

    public override void OnWakeUp(GameObject waker) {
    }

    public override void OnAlert(GameObject alert) {
        PlayIcon("alert");
    }

    public override void OnAlert(GameObject alert, Vector3 position, float radius) {
        // The body alert clip is forced only while the behaviour is in StartAlert; the icon plays
        // either way.
        if (Behaviour.State == BehaviourState.StartAlert)
            ForcePlay("alert", null, false, false, true);
        PlayIcon("alert");
    }

    public override void OnIdle() {
        PlayStand();
    }

    public override void WillExplodeNearby(Vector3 position, float radius) {
    }

    public override void OnTargetAcquired() {
        PlayIcon("alert");
    }

    public override void OnTargetLost() {
    }

    public override void OnStopAiming() {
        StopAim();
    }

    public override void OnGrabbed(Transform assailant) {
    }

    public override void OnAttackStart() {
        // OnAttackStart and OnAttack both force the asset's attack clip, so a repeated attack
        // restarts it.
        ForcePlay(CurrentAnimationAsset[Animations.Attack], null, false, false, true);
    }

    public override void OnAttack() {
        ForcePlay(CurrentAnimationAsset[Animations.Attack], null, false, false, true);
    }

    public override void OnAttackHit() {
    }

    public override void OnTargetMissed() {
    }

    public override void OnAttackStop() {
        PlayStand();
    }

    public override void OnReloaded() {
        PlayStand();
    }

    public override void OnDie(Parameters param = null) {
        ResetStepping();
        IconAnimator.Renderer.enabled = false;

        // Without parameters no death animation plays, but the character is still despawned.
        if (param != null) {
            // Attacker and damage type are read under the DamageParameter keys that Health writes
            // on damage or kill.
            PlayDeath(CorpseType.Human, param.GetValue<Transform>(DamageParameter.Attacker), Behaviour.Character, param.GetValue<DamageType>(DamageParameter.DamageType));
        }

        // Runs on every death, with or without parameters, handing this transform to the
        // GamePoolManager singleton.
        ComponentSingleton<GamePoolManager>.Instance.Despawn(transform);
    }

    public override void Mutate(CharacterMutation mutation) {
    }

    public override void OnMutationStart(CharacterMutation mutation, bool playAnimation) {
    }

    public override void ApplyMutationEffect(CharacterMutation effect) {
    }

    public override void Select() {
    }

    public override void DeSelect() {
    }

    public override void AfterHitGround() {
        PlayStand();
    }

    public override void AfterSpawn() {
        PlayStand();
    }

    public override void StartSpit() {
    }

    public override void OnSpit() {
    }

    public override void StopSpit() {
    }

    public void StartAim() {
        ForcePlay("start_aim", null, false, false, true);
    }

    public void Aim() {
        Play("aim", null, false, true);
    }

    public void StopAim() {
        Play("stop_aim", null, false, true);
    }

    public void PlayAlertStand() {
        Play("alert_stand", null, false, true);
    }

    public void PlayAlertEnd() {
        // Hides the icon before forcing the alert_end body clip.
        IconAnimator.Renderer.enabled = false;
        ForcePlay("alert_end", null, false, false, true);
    }

    public void PlayStopperBreak() {
        ForcePlay("stopper_break", null, false, false, true);
    }

    private void PlayStand() {
        // Prefers a random stand clip from the current asset; falls back to the default Stand when
        // the asset is null or its stand setting has no clips.
        AnimationSettings stand = CurrentAnimationAsset != null ? CurrentAnimationAsset[Animations.Stand] : null;
        if (stand != null && stand.HasClips()) {
            Play(stand.GetRandom(), null, true, true);
        } else {
            Play(Stand, null, true, true);
        }
    }

    private void PlayIcon(string animName) {
        // Forces the named clip on the icon animator instead of the body.
        ForcePlay(animName, IconAnimator, false, false, true);
    }
}
