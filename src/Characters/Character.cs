/*
 * Hub component on a character that picks the active behaviour and animation controller and fans
 * each game event out to both. OnCreate calls OnSpawned, which hands Init to InitializeOnSpawn.
 * Init picks the first enabled entry of MutationBehaviours and of MutationAnimationControllers,
 * falling back to each array's first entry. Setting either component disables the one it replaces
 * and enables the new one. Most event methods call the behaviour first and then the animation
 * controller; the two vision events call them in the opposite order. CharacterComponents groups
 * the serialized references to the character's other components.
 */
using System;
using UnityEngine;

[DisallowMultipleComponent]
public sealed class Character : BaseBridge, ICharacter, ISelection, ISpawnable
{
    public CharacterType CharacterType;

    /// <summary>
    /// Unity loads data serialized under the field name CharacterType into this field.
    /// </summary>
    [UnityEngine.Serialization.FormerlySerializedAsAttribute("CharacterType")]
    public MutationTarget MutationTarget;

    /// <summary>
    /// Holds the same object as AnimationController, seen through ICharacter; it is null when the
    /// controller does not implement that interface, which Init rejects.
    /// </summary>
    private ICharacter animationController;

    [SerializeField]
    private CharacterBehaviour defaultBehaviour;
    [SerializeField]
    private BaseAnimationController defaultAnimController;

    /// <summary>
    /// Init and the reset methods search these arrays, so the default entry must be included.
    /// </summary>
    [Tooltip("List of all behaviours - even the default one - needed for mutations.")]
    public CharacterBehaviour[] MutationBehaviours;
    [Tooltip("List of all animation controllers - even the default one - needed for mutations.")]
    public BaseAnimationController[] MutationAnimationControllers;

    [SerializeField]
    private CharacterComponents components;

    public CharacterBehaviour Behaviour { get; private set; }
    public BaseAnimationController AnimationController { get; private set; }

    public CharacterComponents Components
    {
        get { return components; }
    }

    protected override void OnCreate()
    {
        // Creation runs the same initialization path as a spawn.
        OnSpawned();
    }

    private void OnSpawned()
    {
        InitializeOnSpawn(Init);
    }

    public void ResetToDefaultBehaviour()
    {
        // Every listed behaviour is disabled first, so only the default is left enabled after
        // SetBehaviour.
        for (int i = 0; i < MutationBehaviours.Length; i++)
        {
            MutationBehaviours[i].enabled = false;
        }

        SetBehaviour(defaultBehaviour);
    }

    public void ResetToDefaultAnimController()
    {
        // Every listed controller is disabled first, so only the default is left enabled after
        // SetAnimationController.
        for (int i = 0; i < MutationAnimationControllers.Length; ++i)
        {
            MutationAnimationControllers[i].enabled = false;
        }

        SetAnimationController(defaultAnimController);
    }

    private void Init()
    {
        // Behaviour and controller are chosen independently from their own arrays.
        SetBehaviour(GetActivatedComponent(MutationBehaviours));
        SetAnimationController(GetActivatedComponent(MutationAnimationControllers));

        // The check runs after the controller has already been set and enabled, and throws
        // ArgumentException.
        if (animationController == null)
            throw new ArgumentException(
                "ICharacterAnimationController should implement ICharacter to be used here.");
    }

    /// <summary>
    /// Returns the first non-null enabled entry; if there is none, it returns the first entry even
    /// if disabled or null, and it returns null for an empty array. For example, [A off, B on, C
    /// on] gives B, and [A off, B off] gives A.
    /// </summary>
    private T GetActivatedComponent<T>(T[] components) where T : Behaviour
    {
        var result = default(T);
        for (int i = 0; i < components.Length; i++)
        {
            var bw = components[i];
            if (bw != null && bw.enabled)
            {
                result = bw;
                break;
            }
        }

        // The null test uses Unity's object equality, so destroyed components also count as null
        // here.
        if (result == null && components.Length > 0)
        {
            result = components[0];
        }

        return result;
    }

    /// <summary>
    /// The previous behaviour is disabled before the swap; a null argument throws when enabled is
    /// set.
    /// </summary>
    public override void SetBehaviour(BaseBehaviour newBehaviour)
    {
        if (Behaviour != null)
            Behaviour.enabled = false;

        // Behaviour becomes null if the new behaviour is not a CharacterBehaviour, yet that
        // component is still enabled.
        Behaviour = newBehaviour as CharacterBehaviour;

        newBehaviour.enabled = true;
    }

    /// <summary>
    /// The previous controller is disabled first; both the typed property and the ICharacter view
    /// are updated.
    /// </summary>
    public override void SetAnimationController(BaseAnimationController newAnimationController)
    {
        if (AnimationController != null)
            AnimationController.enabled = false;

        animationController = newAnimationController as ICharacter;
        AnimationController = newAnimationController;

        newAnimationController.enabled = true;
    }

    public override void StopCurrentAction()
    {
        Behaviour.StopCurrentAction();
    }

    public override void OnSpawn(Parameters param = null)
    {
        // Behaviour.OnSpawn is called before the controller cast below.
        Behaviour.OnSpawn(param);
        ((ISpawnable)animationController).OnSpawn(param);
    }

    /// <summary>
    /// From here on, each event is forwarded to the behaviour and then to the animation controller
    /// through its ICharacter view.
    /// </summary>
    public void OnSacrificeStart()
    {
        Behaviour.OnSacrificeStart();
        animationController.OnSacrificeStart();
    }

    public void OnScared()
    {
        Behaviour.OnScared();
        animationController.OnScared();
    }

    public void JumpFall()
    {
        Behaviour.JumpFall();
        animationController.JumpFall();
    }

    public void OnStartPatroll(bool ignoreSenses)
    {
        Behaviour.OnStartPatroll(ignoreSenses);
        animationController.OnStartPatroll(ignoreSenses);
    }

    public void StartJump()
    {
        Behaviour.StartJump();
        animationController.StartJump();
    }

    public void OnJump()
    {
        Behaviour.OnJump();
        animationController.OnJump();
    }

    public void OnScreamStart(Vector3 screamPosition)
    {
        Behaviour.OnScreamStart(screamPosition);
        animationController.OnScreamStart(screamPosition);
    }

    public void OnDirectionChange()
    {
        Behaviour.OnDirectionChange();
        animationController.OnDirectionChange();
    }

    public void OnSpeedChange()
    {
        Behaviour.OnSpeedChange();
        animationController.OnSpeedChange();
    }

    public void OnStuck()
    {
        Behaviour.OnStuck();
        animationController.OnStuck();
    }

    public void OnImminentFall()
    {
        Behaviour.OnImminentFall();
        animationController.OnImminentFall();
    }

    public void OnFall()
    {
        Behaviour.OnFall();
        animationController.OnFall();
    }

    public void OnApplyForce()
    {
        Behaviour.OnApplyForce();
        animationController.OnApplyForce();
    }

    public void OnHitGround(float velocity)
    {
        Behaviour.OnHitGround(velocity);
        animationController.OnHitGround(velocity);
    }

    public void OnHitWall(UnityEngine.Vector2 normal)
    {
        Behaviour.OnHitWall(normal);
        animationController.OnHitWall(normal);
    }

    public void OnMovingObject(bool onMovingObject)
    {
        Behaviour.OnMovingObject(onMovingObject);
        animationController.OnMovingObject(onMovingObject);
    }

    public void OnStep()
    {
        Behaviour.OnStep();
        animationController.OnStep();
    }

    public void AfterStepping(bool move)
    {
        Behaviour.AfterStepping(move);
        animationController.AfterStepping(move);
    }

    public void OnClimb()
    {
        Behaviour.OnClimb();
        animationController.OnClimb();
    }

    public void OnStartClimbing()
    {
        Behaviour.OnStartClimbing();
        animationController.OnStartClimbing();
    }

    public void CanClimbWall()
    {
        Behaviour.CanClimbWall();
        animationController.CanClimbWall();
    }

    public void CannotClimbWall()
    {
        Behaviour.CannotClimbWall();
        animationController.CannotClimbWall();
    }

    public void CanStepOverWall()
    {
        Behaviour.CanStepOverWall();
        animationController.CanStepOverWall();
    }

    public void OnInteractNearby(GameObject interact)
    {
        Behaviour.OnInteractNearby(interact);
        animationController.OnInteractNearby(interact);
    }

    public void OnVision(GameObject target)
    {
        // Vision events reach the animation controller before the behaviour.
        animationController.OnVision(target);
        Behaviour.OnVision(target);
    }

    public void OnVisionLost(GameObject target)
    {
        animationController.OnVisionLost(target);
        Behaviour.OnVisionLost(target);
    }

    public void OnDanger(GameObject dangerGo)
    {
        Behaviour.OnDanger(dangerGo);
        animationController.OnDanger(dangerGo);
    }

    public void OnWakeUp(GameObject waker)
    {
        Behaviour.OnWakeUp(waker);
        animationController.OnWakeUp(waker);
    }

    public void OnAlert(GameObject alert)
    {
        Behaviour.OnAlert(alert);
        animationController.OnAlert(alert);
    }

    public void OnAlert(GameObject alert, Vector3 position, float radius)
    {
        Behaviour.OnAlert(alert, position, radius);
        animationController.OnAlert(alert, position, radius);
    }

    public void OnIdle()
    {
        Behaviour.OnIdle();
        animationController.OnIdle();
    }

    public void WillExplodeNearby(Vector3 position, float radius)
    {
        Behaviour.WillExplodeNearby(position, radius);
        animationController.WillExplodeNearby(position, radius);
    }

    public void OnTargetAcquired()
    {
        Behaviour.OnTargetAcquired();
        animationController.OnTargetAcquired();
    }

    public void OnTargetLost()
    {
        Behaviour.OnTargetLost();
        animationController.OnTargetLost();
    }

    public void OnStopAiming()
    {
        Behaviour.OnStopAiming();
        animationController.OnStopAiming();
    }

    public void OnTargetMissed()
    {
        Behaviour.OnTargetMissed();
        animationController.OnTargetMissed();
    }

    public void OnAttackStart()
    {
        Behaviour.OnAttackStart();
        animationController.OnAttackStart();
    }

    public void OnAttack()
    {
        Behaviour.OnAttack();
        animationController.OnAttack();
    }

    public void OnAttackHit()
    {
        Behaviour.OnAttackHit();
        animationController.OnAttackHit();
    }

    public void OnAttackStop()
    {
        Behaviour.OnAttackStop();
        animationController.OnAttackStop();
    }

    public void OnMutationStart(CharacterMutation mutation, bool playAnimation)
    {
        Behaviour.OnMutationStart(mutation, playAnimation);
        animationController.OnMutationStart(mutation, playAnimation);
    }

    public void ApplyMutationEffect(CharacterMutation effect)
    {
        Behaviour.ApplyMutationEffect(effect);
        animationController.ApplyMutationEffect(effect);
    }

    public void OnReloaded()
    {
        Behaviour.OnReloaded();
        animationController.OnReloaded();
    }

    public void OnDamage(Parameters lastDamages = null)
    {
        Behaviour.OnDamage(lastDamages);
        animationController.OnDamage(lastDamages);
    }

    public void OnDie(Parameters param = null)
    {
        // Selection is optional; when present, its mouse-exit handling runs before death is
        // forwarded.
        if (Components.Selection != null)
        {
            Components.Selection.OnMouseExitObject();
        }
        Behaviour.OnDie(param);
        animationController.OnDie(param);
    }

    public void Mutate(CharacterMutation mutation)
    {
        Behaviour.Mutate(mutation);
        animationController.Mutate(mutation);
    }

    public void OnMagazineEmpty()
    {
        Behaviour.OnMagazineEmpty();
        animationController.OnMagazineEmpty();
    }

    public void OnWeaponEmpty()
    {
        Behaviour.OnWeaponEmpty();
        animationController.OnWeaponEmpty();
    }

    public void Select()
    {
        Behaviour.Select();
        animationController.Select();
    }

    public void DeSelect()
    {
        Behaviour.DeSelect();
        animationController.DeSelect();
    }

    public void OnGrabbed(Transform assailant)
    {
        Behaviour.OnGrabbed(assailant);
        animationController.OnGrabbed(assailant);
    }

    public void StartSpit()
    {
        Behaviour.StartSpit();
        animationController.StartSpit();
    }

    public void OnSpit()
    {
        Behaviour.OnSpit();
        animationController.OnSpit();
    }

    public void StopSpit()
    {
        Behaviour.StopSpit();
        animationController.StopSpit();
    }
}

/// <summary>
/// Serializable holder of component references assigned in the inspector and exposed through
/// read-only getters.
/// </summary>
[Serializable]
public class CharacterComponents
{
    [SerializeField]
    private GameObject gameObject;
    [SerializeField]
    private AssetComponent asset;
    [SerializeField]
    private Health health;
    [SerializeField]
    private Rage rage;
    [SerializeField]
    private Interact interact;
    [SerializeField]
    private Weapon weapon;
    [SerializeField]
    private Attacker attacker;
    [SerializeField]
    private Stopper stopper;
    [SerializeField]
    private Moveable mover;
    [SerializeField]
    private Climber climber;
    [SerializeField]
    private Patroller patroller;
    [SerializeField]
    private Rigidbody2D body;
    [SerializeField]
    private CapsuleCollider2D capsule;
    [SerializeField]
    private Trigger vision;
    [SerializeField]
    private Trigger alertZone;
    [SerializeField]
    private Trigger dangerZone;
    [SerializeField]
    private FallDamage fallDamage;
    [SerializeField]
    private CharacterSelection selection;
    [SerializeField]
    private Mutation mutation;
    [SerializeField]
    private EndGameTarget endGameTarget;
    [SerializeField]
    private Trigger staticTrigger;
    [SerializeField]
    private PhysicObjectThrower physicObjectThrower;
    [SerializeField]
    private AlertReporter alertReporter;
    [SerializeField]
    private CharacterHighlight highlight;
    [SerializeField]
    private PointLightSettings light;
    [SerializeField]
    private CharacterSignalProxy characterSignalProxy;

    public GameObject GameObject
    {
        get { return gameObject; }
    }

    public AssetComponent Asset
    {
        get { return asset; }
    }

    public Health Health
    {
        get { return health; }
    }

    public Rage Rage
    {
        get { return rage; }
    }

    public Interact Interact
    {
        get { return interact; }
    }

    public Weapon Weapon
    {
        get { return weapon; }
    }

    public Attacker Attacker
    {
        get { return attacker; }
    }

    public Stopper Stopper
    {
        get { return stopper; }
    }

    public Moveable Mover
    {
        get { return mover; }
    }

    public Climber Climber
    {
        get { return climber; }
    }

    public Patroller Patroller
    {
        get { return patroller; }
    }

    public Rigidbody2D Body
    {
        get { return body; }
    }

    public CapsuleCollider2D Capsule
    {
        get { return capsule; }
    }

    public Trigger Vision
    {
        get { return vision; }
    }

    public Trigger AlertZone
    {
        get { return alertZone; }
    }

    public Trigger DangerZone
    {
        get { return dangerZone; }
    }

    public FallDamage FallDamage
    {
        get { return fallDamage; }
    }

    public CharacterSelection Selection
    {
        get { return selection; }
    }

    public Mutation Mutation
    {
        get { return mutation; }
    }

    public EndGameTarget EndGameTarget
    {
        get { return endGameTarget; }
    }

    public Trigger StaticTrigger
    {
        get { return staticTrigger; }
    }

    public PhysicObjectThrower PhysicObjectThrower
    {
        get { return physicObjectThrower; }
    }

    public AlertReporter AlertReporter
    {
        get { return alertReporter; }
    }

    public CharacterHighlight Highlight
    {
        get { return highlight; }
    }
    
    public PointLightSettings Light
    {
        get { return light; }
    }

    public CharacterSignalProxy CharacterSignalProxy
    {
        get { return characterSignalProxy; }
    }
}
