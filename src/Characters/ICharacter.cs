/*
 * Callback contract for reacting to a character's events: movement, jumping, falling, climbing,
 * senses, alerts, attacks, weapons, spitting, mutations, damage, death and selection. Every member
 * returns void, so implementers only react and report nothing back.
 */
using UnityEngine;

public interface ICharacter
{
    void AfterStepping(bool move);

    void ApplyMutationEffect(CharacterMutation effect);

    void CanClimbWall();

    void CanStepOverWall();

    void CannotClimbWall();

    void DeSelect();

    void JumpFall();

    void Mutate(CharacterMutation mutation);

    void OnAlert(GameObject alert);

    /// <summary>
    /// Overload adding a position and radius to the alerting object.
    /// </summary>
    void OnAlert(GameObject alert, Vector3 position, float radius);

    void OnApplyForce();

    void OnAttack();

    void OnAttackHit();

    void OnAttackStart();

    void OnAttackStop();

    void OnClimb();

    /// <summary>
    /// lastDamages defaults to null, so an implementation may be called with no damage details.
    /// </summary>
    void OnDamage(Parameters lastDamages = null);

    void OnDanger(GameObject dangerGo);

    /// <summary>
    /// param defaults to null, so an implementation may receive no death details.
    /// </summary>
    void OnDie(Parameters param = null);

    void OnDirectionChange();

    void OnFall();

    void OnGrabbed(Transform assailant);

    void OnHitGround(float velocity);

    void OnHitWall(Vector2 normal);

    void OnIdle();

    void OnImminentFall();

    void OnInteractNearby(GameObject interact);

    void OnJump();

    void OnMagazineEmpty();

    void OnMovingObject(bool onMovingObject);

    void OnMutationStart(CharacterMutation mutation, bool playAnimation);

    void OnReloaded();

    void OnSacrificeStart();

    void OnScared();

    void OnScreamStart(Vector3 screamPosition);

    void OnSpeedChange();

    void OnSpit();

    void OnStartClimbing();

    void OnStartPatroll(bool ignoreSenses);

    void OnStep();

    void OnStopAiming();

    void OnStuck();

    void OnTargetAcquired();

    void OnTargetLost();

    void OnTargetMissed();

    void OnVision(GameObject target);

    void OnVisionLost(GameObject target);

    void OnWakeUp(GameObject waker);

    void OnWeaponEmpty();

    void Select();

    void StartJump();

    void StartSpit();

    void StopSpit();

    void WillExplodeNearby(Vector3 position, float radius);
}
