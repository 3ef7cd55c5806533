/*
 * Redirects or mutates characters that a blocker's trigger detects. Each detection fires
 * OnDetected and then takes one of two paths. A jump target mutation needs the character centred
 * under the blocker, while any other mutation is gated by a short per-object cooldown. Both paths
 * end in ApplyOnTarget, which turns the character first and then applies the target mutation. The
 * cooldown table is static and shared by every blocker, while ignored characters and
 * already-mutated runners are kept per instance.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class BlockerEffect : TriggerEffect
{
  public BlockerBehaviour BlockerBehaviour;
  public BlockerMutation BlockerMutation;
  public TriggerDetection Detection;
  public Direction CurrentDirection = Direction.Invert;
  readonly HashSet<Character> ignoredCharacters = new HashSet<Character>();
  readonly HashSet<GameObject> detectedRunner = new HashSet<GameObject>();
  /// <summary>
  /// Holds the time of the first forced turn for each object; being shared across all blockers, one
  /// blocker's turn also delays the others for that object.
  /// </summary>
  static readonly Dictionary<GameObject, float> LastRedirection = new Dictionary<GameObject, float>();
  /// <summary>
  /// Cooldown in seconds: a turn at 2.00 blocks repeats until 2.10.
  /// </summary>
  const float redirectionTiming = .1f;

  [SerializeField]
  SignalEffect runnerSignal;

  public bool Redirect;

  [SerializeField]
  Events events;

  /// <summary>
  /// The runner signal is switched off whatever the state.
  /// </summary>
  public void Block(bool state)
  {
    // remove runners signal
    runnerSignal.SetInactive();
    Trigger.SetActive(state);
  }

  CharacterMutation targetMutation;

  public CharacterMutation TargetMutation
  {
    set
    {
      targetMutation = value;
      // Changing the mutation forgets which runners were already mutated, and the runner signal is
      // active only for a Run mutation.
      detectedRunner.Clear();
      runnerSignal.SetActive(targetMutation != null && targetMutation.Type == MutationType.Run);
    }
    get
    {
      return targetMutation;
    }
  }

  public override void OnApplyEffect()
  {
    events.OnStart.Invoke();
  }

  public override void OnApplyOnGameObject(GameObject target)
  {
    events.OnDetected.Invoke();

    if (targetMutation is JumpMutation)
    {
      if (CheckTargetPosition(target))
      {
        ApplyOnTarget(target);
      }
    }
    else
    {
      // An object turned at 5.00 is skipped at 5.05 and handled again from 5.10. Its entry is
      // removed first so that ForceTargetDirection can record the new time.
      if (!LastRedirection.ContainsKey(target) || Time.time >= LastRedirection[target] + redirectionTiming)
      { // cannot add the blocker to the collider once, since the collider stays forever in the tile, so filtering with cooldown
        LastRedirection.Remove(target); // remove from cooldown
        ApplyOnTarget(target);
      }
    }
  }

  bool CheckTargetPosition(GameObject target)
  {
    // center to the center
    Character character;
    if (target.GetComponent(out character) && !IsAvoidingCharacter(character) && character.Behaviour != null && character.Behaviour.Mutation.EffectType != MutationType.Jump)
    {
      // Only characters within 0.15 on x are accepted, and they are snapped onto the blocker's x:
      // a blocker at 3.0 snaps one at 3.1 and ignores one at 3.2.
      if (Mathf.Abs((target.transform.position - transform.position).x) <= 0.15f)
      {
        target.transform.SetX(transform.position.x);
        return true;
      }
    }
    return false;
  }

  void ApplyOnTarget(GameObject target)
  {
    Character character;
    if (!target.GetComponent(out character) || IsAvoidingCharacter(character))
    {
      return;
    }
    var behaviour = character.Behaviour;
    if (behaviour == null)
    { // not a behaviour
      return;
    }

    // Turning comes before mutating; ignored characters and characters without a behaviour were
    // already skipped above.
    RedirectTarget(behaviour);
    MutateTarget(behaviour);
  }

  /// <summary>
  /// Lets a runner that has left be mutated again on its next detection.
  /// </summary>
  public void OnCharacterExit(GameObject target)
  {
    detectedRunner.Remove(target);
  }

  private void MutateTarget(CharacterBehaviour behaviour)
  {
    if (targetMutation == null || behaviour == null)
    { // nothing to transformation
      return;
    }
    if (behaviour.Mutation.CanMutateTo(targetMutation)) // the target can transform
    {
      switch (targetMutation.Type)
      {
        case MutationType.Run:
          // Each runner is mutated only once, until it exits or the target mutation changes.
          if (!(behaviour is BlockerBehaviour) && !detectedRunner.Contains(behaviour.gameObject))
          {// and the target is a valid runner && not a special blocker
            behaviour.ApplyMutationFromBlocker(targetMutation);
            detectedRunner.Add(behaviour.gameObject);
          }
          break;
        case MutationType.Jump:
          // and the target is a valid jumper && not a special blocker && no extra shaking from previous call
          if (!(behaviour is BlockerBehaviour) && behaviour.Mutation.EffectType != targetMutation.Type)
          {
            // The direction is forced before the jump mutation is applied.
            ForceTargetDirection(behaviour);
            behaviour.ApplyMutationFromBlocker(targetMutation);
          }
          break;
      }
    }
  }

  public void SetDirection(Direction direction)
  {
    CurrentDirection = direction;
  }

  public void AvoidCharacter(Character character)
  {
    ignoredCharacters.Add(character);
  }

  public void UnavoidCharacter(Character character)
  {
    ignoredCharacters.Remove(character);
  }

  public bool IsAvoidingCharacter(Character character)
  {
    return ignoredCharacters.Contains(character);
  }

  public void RedirectTarget(CharacterBehaviour behaviour)
  {
    if (!Redirect || behaviour == null)
    {
      return;
    }
    // Only grounded, unfrozen characters that are not spitting, not jumping and not transformed to
    // Overlord are turned, and only while moving or standing.
    if (!behaviour.Frozen &&
        behaviour.Mover.IsGrounded &&
        !behaviour.Mutation.IsTransformedTo(MutationType.Overlord) &&
        behaviour.Mutation.EffectType != MutationType.Spit &&
        behaviour.Mutation.EffectType != MutationType.Jump)
    {
      if (behaviour.Mover.State == MoveableState.Moving || behaviour.Mover.State == MoveableState.Stand)
      {
        ForceTargetDirection(behaviour);
      }
    }
  }

  public void ForceTargetDirection(CharacterBehaviour behaviour)
  {
    switch (CurrentDirection)
    {
      case Direction.Left:
        // Left and right map to the mover's back and forward orientation vectors.
        behaviour.Mover.Orientation = Vector3.back;
        break;
      case Direction.Right:
        behaviour.Mover.Orientation = Vector3.forward;
        break;
      case Direction.Attract:
        behaviour.Mover.LookToward(transform.position);
        break;
      case Direction.Invert:
        behaviour.Mover.InvertOrientation();
        break;
    }

    // Only the first turn is timed; later turns keep the earlier time until the cooldown check
    // removes it.
    if (!LastRedirection.ContainsKey(behaviour.gameObject))
    {
      LastRedirection.Add(behaviour.gameObject, Time.time);
    }
  }

  void OnDespawned()
  {
    Reset<ResetBlockerEffect, BlockerEffect>(this);
  }

  public override IResetComponent<BaseComponent> Save()
  {
    var saved = new ResetBlockerEffect();
    saved.Save(this);
    return saved;
  }

  protected class ResetBlockerEffect : ResetBaseComponent, IResetComponent<BlockerEffect>
  {
    bool redirect;

    public void Save(BlockerEffect component)
    {
      // Redirect is captured at save time, so a despawned blocker returns to its saved setting.
      redirect = component.Redirect;
      base.Save(component);
    }

    public void Reset(BlockerEffect component)
    {
      base.Reset(component);
      component.Redirect = redirect;
      // The reset re-enables the trigger and this effect, drops the target mutation and clears
      // both character sets, so a reused blocker has no memory of earlier characters.
      component.Trigger.enabled = true;
      component.enabled = true;
      component.targetMutation = null;
      component.ignoredCharacters.Clear();
      component.detectedRunner.Clear();
      if (component.runnerSignal != null)
      {
        component.runnerSignal.SetActive();
      }
    }
  }

  [System.Serializable]
  class Events
  {
    public UnityEvent OnStart;
    public UnityEvent OnDetected;
  }

  public enum Direction
  {
    Left,
    Right,
    Invert,
    Attract,
  }
}
