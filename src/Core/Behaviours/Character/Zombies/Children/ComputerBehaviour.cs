/*
 * A character behaviour that does nothing. Every override with an empty body swallows its event,
 * so spawning, senses, attacks, mutations and movement callbacks have no effect. Update re-freezes
 * the mover every frame, which undoes any unfreeze done elsewhere, including the
 * Mover.Freeze(false) in the base reset. Methods not overridden here still run the base code, for
 * example IgnoredByAttacker, SetStatic and OnStep.
 */
using UnityEngine;


[SerializeInEditor("Behaviour", true, false, false)]
[RequireComponent(typeof(ComputerAnimationController))]
public class ComputerBehaviour : CharacterBehaviour
{
    protected override void OnCreate()
    {
        // Replaces the base OnCreate without calling it, so VisionCone is never assigned. Only
        // Tags is fetched, and IgnoredByAttacker and the base reset both need it.
        this.Tags = this.gameObject.GetComponentSafe<Tags>();
    }

    private void Update()
    {
        // Runs every frame, so the mover stays frozen whatever other code set during the frame.
        this.Mover.Freeze(true);
    }

    /// <summary>
    /// Left empty, so SensesEnabled keeps its field value of true.
    /// </summary>
    public override void EnableSenses(bool state)
    {
    }

    /// <summary>
    /// Empty, so SensesIgnored never changes here. The OnDeserialized call therefore never toggles
    /// Vision or DangerZone.
    /// </summary>
    public override void IgnoreSenses(bool ignored)
    {
    }

    /// <summary>
    /// Skips the base spawn sequence: no freeze, no disabled mover and no reading of spawn
    /// parameters.
    /// </summary>
    public override void OnSpawn(Parameters param = null)
    {
    }

    /// <summary>
    /// Skips the base completion, so no start mutation is applied and the mover's orientation and
    /// enabled state stay as they were.
    /// </summary>
    public override void SpawnComplete()
    {
    }

    public override void StopSpit()
    {
    }

    public override void ApplyMutationEffect(CharacterMutation mutation)
    {
    }

    public override void CancelMutationEffect()
    {
    }

    public override void WillExplodeNearby(Vector3 position, float radius)
    {
    }

    protected override void CancelClimb()
    {
    }

    public override void CanStepOverWall()
    {
    }

    public override void DeSelect()
    {
    }

    public override void InitializeDefaultSpeed()
    {
    }

    public override void JumpFall()
    {
    }

    public override void Mutate(CharacterMutation mutation)
    {
    }

    public override void ApplyMutationFromBlocker(CharacterMutation mutation)
    {
    }

    public override void OnAlert(GameObject alert)
    {
    }

    public override void OnAlert(GameObject alert, Vector3 position, float radius)
    {
    }

    public override void OnApplyForce()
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

    public override void OnDamage(Parameters lastDamages = null)
    {
    }

    public override void OnVisionLost(GameObject target)
    {
    }

    public override void OnDanger(GameObject dangerGo)
    {
    }

    public override void OnDie(Parameters param = null)
    {
    }

    public override void OnDirectionChange()
    {
    }

    public override void OnFall()
    {
    }

    public override void OnGrabbed(Transform assailant)
    {
    }

    public override void OnHitGround(float velocity)
    {
    }

    public override void OnHitWall(Vector2 normal)
    {
    }

    public override void OnIdle()
    {
    }

    public override void OnImminentFall()
    {
    }

    public override void OnInteractNearby(GameObject interact)
    {
    }

    public override void OnJump()
    {
    }

    public override void OnMagazineEmpty()
    {
    }

    public override void OnMutationStart(CharacterMutation mutation, bool playAnimation)
    {
    }

    public override void OnReloaded()
    {
    }

    public override void OnSacrificeStart()
    {
    }

    public override void OnScared()
    {
    }

    public override void OnScreamEnd()
    {
    }

    public override void OnScreamStart(Vector3 screamPosition)
    {
    }

    public override void OnSpeedChange()
    {
    }

    public override void OnSpit()
    {
    }

    public override void OnStartPatroll(bool ignoreSenses)
    {
    }

    public override void OnStopAiming()
    {
    }

    public override void OnStuck()
    {
    }

    public override void OnTargetAcquired()
    {
    }

    public override void OnTargetLost()
    {
    }

    public override void OnTargetMissed()
    {
    }

    public override void OnVision(GameObject target)
    {
    }

    public override void OnWakeUp(GameObject waker)
    {
    }

    public override void OnWeaponEmpty()
    {
    }

    public override void Select()
    {
    }

    public override void StartJump()
    {
    }

    public override void StartSpit()
    {
    }
}
