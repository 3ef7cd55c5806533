/*
 * Holds a character's current transformation and effect mutations and decides whether a new
 * mutation may be applied. A transformation replaces the previous one, restores health and may
 * swap the character's behaviour, animation controller and animation library. An effect sits
 * alongside the transformation and only replaces the previous effect. Eligibility combines freeze
 * state, matching target, the CanMutate flag, a grounding rule, the mutation's own CanUse and the
 * allowed-mutation table in the selector config, and CanUseMutation adds the selector's usage
 * check. Unmutate returns the character to the serialized default behaviour and animation.
 */
using System.Collections;
using UnityEngine;

[DisallowMultipleComponent, SerializeInEditor(null, true, false, false)]
public class Mutation : BaseComponent, IDeserializable
{
    [SerializeInEditor("Start Mutation", true, false, false)]
    private StartMutation startMutation;
    [SerializeField]
    private Character character;
    [SerializeField]
    private CharacterBehaviour defaultBehaviour;
    [SerializeField]
    private BaseAnimationController defaultAnimation;
    public MutationTarget MutationTarget;
    public bool CanMutate;

    private static MutationSelector selector { get { return ComponentSingleton<MutationSelector>.Instance; } }
    public CharacterMutation Transformation { get; private set; }
    /// <summary>
    /// Reports None when there is no transformation, so config lookups always receive a type.
    /// </summary>
    public MutationType TransformationType { get { return Transformation == null ? MutationType.None : Transformation.Type; } }
    public CharacterMutation Effect { get; private set; }
    public MutationType EffectType { get { return Effect == null ? MutationType.None : Effect.Type; } }
    public StartMutation StartMutation { get { return startMutation; } }

    public void OnDeserialized()
    {

    }

    public void OnGameObjectDeserialized()
    {
        if (CanExecute)
        {
            // The start mutation is applied without consuming DNA and without animation. Climber
            // maps to Crawler and Tank maps to Tank; any other value leaves the type as None.
            if (startMutation != StartMutation.None)
            {
                MutationType type = MutationType.None;

                switch (startMutation)
                {
                    case StartMutation.Climber:
                        type = MutationType.Crawler;
                        break;
                    case StartMutation.Tank:
                        type = MutationType.Tank;
                        break;
                }

                Mutate(ComponentSingleton<MutationSelector>.Instance.GetMutation(type), false, false);
            }
        }
    }

    private IEnumerator StartMutated()
    {
        yield return Wait.ForEndOfFrame;
    }

    public bool IsTransformedTo(MutationType type)
    {
        return Transformation != null && Transformation.Type == type;
    }

    public bool CanMutateTo(CharacterMutation newMutation)
    {
        if (newMutation == null)
            return false;

        var behaviour = character.Behaviour;

        // Target and CanMutate are read from the character's current behaviour, while the
        // allowed-mutation table is keyed on this component's current transformation and effect
        // types plus the new type.
        return !behaviour.Frozen && behaviour.Mutation.MutationTarget == newMutation.MutationTarget && behaviour.Mutation.CanMutate &&
            CheckGrounded(newMutation) && newMutation.CanUse(behaviour) &&
            selector.MutationsConfig.MutationConfig.IsAllowedMutation(TransformationType, EffectType, newMutation.Type);
    }

    public bool IsSameMutationTarget(CharacterMutation newMutation)
    {
        if (newMutation == null)
            return false;

        return character.Behaviour.Mutation.MutationTarget == newMutation.MutationTarget;
    }

    public bool CanUseMutation(CharacterMutation newMutation)
    {
        if (newMutation == null)
            return false;

        var behaviour = character.Behaviour;

        // Adds the same selector.CanUse check that Mutate applies when it consumes DNA.
        return CanMutateTo(newMutation) && selector.CanUse(behaviour.Mutation.TransformationType, newMutation);
    }

    private bool CheckGrounded(CharacterMutation newMutation) 
    {
        MutationsConfig config = selector.MutationsConfig.MutationConfig;

        Moveable moveable = character.Behaviour.Mover;

        // Only pairs marked grounded-only in the config are restricted; such a pair passes while
        // grounded or stepping and fails in mid-air.
        return !config.IsGroundedOnly(TransformationType, newMutation.Type) || moveable.IsGrounded || moveable.State == MoveableState.Stepping;
    }

    public void Mutate(CharacterMutation mutation, bool consumeDna = true, bool playAnimation = true)
    {
        // Because && binds tighter than ||, a null mutation is always rejected, and
        // selector.CanUse is only consulted when DNA is to be consumed.
        if (mutation == null || consumeDna && !selector.CanUse(TransformationType, mutation))
        {
            return;
        }

        character.Behaviour.IgnoredByAttacker(false);
        // Any step or climb in progress is finished before the mutation changes the character.
        if (character.Components.Mover.State == MoveableState.Stepping || character.Components.Mover.State == MoveableState.StartClimbing)
        {
            character.AfterStepping(false);
        }
        mutation.HidePreview();

        if (consumeDna)
        {
            // DNA is charged before the switch, keyed on the old transformation type and the new
            // mutation type.
            selector.Use(TransformationType, mutation.Type);
        }

        switch (mutation.Mode)
        {
            case MutationMode.Transformation:
                // The order is: cancel the effect, cancel the old transformation, then store a
                // fresh instance. The local mutation is rebound to that instance, so every later
                // read uses the instance.
                character.Behaviour.CancelMutationEffect();
                if (Transformation != null)
                {
                    Transformation.CancelMutation(character);
                }

                Transformation = mutation = ComponentSingleton<MutationSelector>.Instance.InstantiateMutation(mutation.Type);
                character.Behaviour.Health.RestoreHp();

                // Components are compared and looked up by type name on this GameObject; a name
                // that matches the current behaviour causes no swap.
                if (mutation.OerrideBehaviour && character.Behaviour.GetType().Name != mutation.NewBehaviour)
                {
                    character.SetBehaviour(gameObject.GetComponent(mutation.NewBehaviour) as CharacterBehaviour);
                }

                if (mutation.OverrideAnimationController && character.AnimationController.GetType().Name != mutation.NewAnimationController)
                {
                    character.SetAnimationController(gameObject.GetComponent(mutation.NewAnimationController) as BaseAnimationController);
                }

                // Without an override, the default library is reset to the controller's own
                // library so a previous transformation's library does not persist.
                character.AnimationController.DefaultAnimationLibrary = mutation.OverrideAnimationLibrary ? mutation.AnimationLibrary : character.AnimationController.AnimationLibrary;
                character.AnimationController.Initialize();

                mutation.StartMutation(character);
                character.OnMutationStart(mutation, playAnimation);

                // When the animation is skipped, the stand pose is forced and AfterMutation is
                // called directly.
                if (!playAnimation)
                {
                    character.AnimationController.ForcePlay("stand");
                    character.Behaviour.AfterMutation(character.Behaviour.Mover.MoveOnStart);

                }
                break;
            case MutationMode.Effect:

                ApplyEffect(mutation);

                break;
        }
    }

    public void ApplyEffect(CharacterMutation effect)
    {
        character.Behaviour.CancelMutationEffect();
        // Each application creates its own instance, which CancelEffect later destroys.
        Effect = ComponentSingleton<MutationSelector>.Instance.InstantiateMutation(effect);
        Effect.StartMutation(character);
        character.Behaviour.SetIdle();
        character.ApplyMutationEffect(Effect);
    }

    public void CancelEffect()
    {
        if (Effect != null)
        {
            Effect.CancelMutation(character);
            Object.Destroy(Effect);
            Effect = null;
        }
    }

    public void CancelTransformation()
    {
        Unmutate(character);
    }

    private void Unmutate(Character charac)
    {
        // Without both defaults the whole unmutate is skipped, including the CanMutate reset and
        // the effect cancellation.
        if (defaultBehaviour == null || defaultAnimation == null)
        {
            return;
        }

        CanMutate = true;

        charac.Behaviour.StopCurrentAction();

        if (Transformation != null)
        {
            Transformation.CancelMutation(charac);
            Object.Destroy(Transformation);
            Transformation = null;
        }

        CancelEffect();

        if (charac.Behaviour != defaultBehaviour)
        {
            charac.SetBehaviour(defaultBehaviour);
        }

        if (charac.AnimationController != defaultAnimation)
        {
            charac.SetAnimationController(defaultAnimation);
        }
    }

    #region Save / Load / Reset

    private void OnDespawned()
    {
        this.Reset<ResetMutation, Mutation>(this);
    }

    public override IResetComponent<BaseComponent> Save()
    {
        var reset = new ResetMutation();
        reset.Save(this);
        return reset;
    }

    protected class ResetMutation : ResetBaseComponent, IResetComponent<Mutation>
    {
        private bool canMutate;

        public void Save(Mutation component)
        {
            base.Save(component);
            canMutate = component.CanMutate;
        }

        public void Reset(Mutation component)
        {
            base.Reset(component);
            if (component.Transformation != null)
            {
                component.Unmutate(component.character);
            }

            component.CanMutate = canMutate;

            // These Destroy calls and null assignments also clear a transformation left in place
            // when Unmutate returned early, and an effect present when there was no
            // transformation.
            Object.Destroy(component.Transformation);
            Object.Destroy(component.Effect);
            component.Transformation = null;
            component.Effect = null;
        }
    }

    #endregion
}
