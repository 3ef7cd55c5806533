/*
 * Animation controller for the computer behaviour in which every event override has an empty body.
 * None of these overrides calls the base implementation, so these character events trigger nothing
 * from this controller. Any reaction to spawning, alerts, attacks, climbing, mutations, selection
 * or spitting has to be written into the matching override here.
 */
using UnityEngine;

public class ComputerAnimationController : CharacterAnimationController<ComputerBehaviour, CharacterAsset>
{
    public override void OnSacrificeStart()
    {
    }

    /// <summary>
    /// The optional parameters are ignored, so passing null or a value makes no difference.
    /// </summary>
    public override void OnSpawn(Parameters param = null)
    {
    }

    public override void PlayTurn()
    {
    }

    public override void PlayRandomIdle()
    {
    }

    public override void OnScreamStart(Vector3 screamPosition)
    {
    }

    public override void OnScreamEnd()
    {
    }

    public override void OnScared()
    {
    }

    public override void OnDirectionChange()
    {
    }

    public override void OnSpeedChange()
    {
    }

    public override void OnMagazineEmpty()
    {
    }

    public override void OnWeaponEmpty()
    {
    }

    public override void OnStuck()
    {
    }

    public override void OnImminentFall()
    {
    }

    public override void OnFall()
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

    /// <summary>
    /// Each OnAlert overload is overridden on its own, so giving one a body leaves the other empty.
    /// </summary>
    public override void OnAlert(GameObject alert)
    {
    }

    public override void OnAlert(GameObject alert, Vector3 position, float radius)
    {
    }

    public override void OnIdle()
    {
    }

    /// <summary>
    /// The explosion position and radius are received but not read.
    /// </summary>
    public override void WillExplodeNearby(Vector3 position, float radius)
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

    /// <summary>
    /// Being grabbed changes nothing here, and the assailant transform is not read.
    /// </summary>
    public override void OnGrabbed(Transform assailant)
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

    public override void OnTargetMissed()
    {
    }

    public override void OnAttackStop()
    {
    }

    public override void OnReloaded()
    {
    }

    /// <summary>
    /// Death does nothing here, whatever parameters are passed.
    /// </summary>
    public override void OnDie(Parameters param = null)
    {
    }

    /// <summary>
    /// Mutate, OnMutationStart and ApplyMutationEffect all ignore the mutation they are given, so a
    /// mutation shows no change from this controller.
    /// </summary>
    public override void Mutate(CharacterMutation mutation)
    {
    }

    public override void OnMutationStart(CharacterMutation mutation, bool playAnimation)
    {
    }

    public override void ApplyMutationEffect(CharacterMutation effect)
    {
    }

    /// <summary>
    /// Selection and deselection show no feedback from this controller.
    /// </summary>
    public override void Select()
    {
    }

    public override void DeSelect()
    {
    }

    public override void AfterHitGround()
    {
    }

    public override void AfterSpawn()
    {
    }

    /// <summary>
    /// All three spit overrides are empty, so a spit has no start, hit or end reaction here.
    /// </summary>
    public override void StartSpit()
    {
    }

    public override void OnSpit()
    {
    }

    public override void StopSpit()
    {
    }
}
