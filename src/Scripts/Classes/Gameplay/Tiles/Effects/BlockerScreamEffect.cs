/*
 * Runs a blocker's scream. StartEffect calls Initialize, which sizes an inner and an outer sphere
 * detection from the orbit radius and spawns attract and wake detections sized to the scream. It
 * then fires those two detections once and shows an orbit visual. During the scream only the inner
 * signal is live. StopEffect swaps to the outer attracting blocker effect, fires it once, and
 * despawns the visual and this object.
 */
using UnityEngine;

public class BlockerScreamEffect : BaseComponent
{
  public Transform AttractPrefab;
  public Transform WakePrefab;

  public SphereDetection GlobalDetection;
  public SphereDetection LocalDetection;

  public BlockerEffect GlobalEffect;
  public SignalEffect LocalEffect;

  SphereDetection attractDetection;
  SphereDetection wakeDetection;
  BlockerMutation mutation;

  Transform visualEffect;

  Character parent;

  private void Initialize(float orbitRadius, ScreamAsset scream, Character character)
  {
    parent = character;
    mutation = parent.Behaviour.Mutation.Transformation as BlockerMutation;

    // An orbit radius of 4 gives an inner radius of 2 and an outer radius of 4.
    LocalDetection.Radius = orbitRadius / 2f;
    GlobalDetection.Radius = orbitRadius;

    // fix all origins
    GlobalDetection.Origin.localPosition = LocalDetection.Origin.localPosition = new Vector3(0, 1.5f, 0);

    // changes some values
    GlobalEffect.SetDirection(BlockerEffect.Direction.Attract);
    // avoid parent entity
    GlobalEffect.AvoidCharacter(parent);

    // The spawned detections are parented to this transform, so they follow the blocker.
    attractDetection = ComponentSingleton<GamePoolManager>.Instance.Spawn(AttractPrefab, transform).GetComponent<SphereDetection>();
    attractDetection.Radius = scream.Radius;

    wakeDetection = ComponentSingleton<GamePoolManager>.Instance.Spawn(WakePrefab, transform).GetComponent<SphereDetection>();
    wakeDetection.Radius = scream.Radius;

    wakeDetection.GetComponentInChildren<WakeEffect>().TargetLookOnWake = scream.TargetLookOnWake;
  }

  public void StartEffect(float orbitRadius, ScreamAsset screamAsset, Character character)
  {
    Initialize(orbitRadius, screamAsset, character);

    EnableDetection(GlobalEffect, GlobalDetection, false);
    EnableDetection(LocalEffect, LocalDetection, true);

    attractDetection.Trigger.StartManualTrigger();
    wakeDetection.Trigger.StartManualTrigger();

    screamAsset.PlayEffect(transform.position);

    visualEffect = ComponentSingleton<EffectManager>.Instance.PlayEffect(mutation.OrbitEffect, transform);
    // The scale is the orbit diameter, so a radius of 4 gives 8, and the visual is lifted 1.5 to
    // match the raised detection origins.
    visualEffect.localScale = new Vector3(orbitRadius * 2, orbitRadius * 2, 1);
    visualEffect.position += new Vector3(0, 1.5f, 0);
  }

  public void OnZombieExit(GameObject zombie)
  {
    // Exits of the screaming character itself are ignored.
    if (parent.gameObject == zombie)
    {
      return;
    }
    // Calls the outer blocker effect directly, so an exiting zombie is handled even while that
    // effect is disabled.
    GlobalEffect.OnApplyOnGameObject(zombie);
  }

  public void StopEffect()
  {
    EnableDetection(LocalEffect, LocalDetection, false);
    EnableDetection(GlobalEffect, GlobalDetection, true);

    // The outer detection fires once after being enabled, catching characters still inside the
    // orbit.
    GlobalDetection.Trigger.StartManualTrigger();

    ComponentSingleton<GamePoolManager>.Instance.Despawn(visualEffect);
    ComponentSingleton<GamePoolManager>.Instance.Despawn(transform);
  }

  private void EnableDetection(TriggerEffect effect, TriggerDetection detection, bool enable)
  {
    effect.enabled = enable;
    detection.Trigger.enabled = enable;
  }
}
