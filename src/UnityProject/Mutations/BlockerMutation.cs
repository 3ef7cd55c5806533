/*
 * Turns a character into a stationary blocker. CanUse checks for floor just ahead, StartMutation
 * locks the character and opens a menu, and Block, called with a chosen direction, spawns the
 * redirecting blocker effect. The Stop...Effect methods end a follow-up effect on the
 * BlockerBehaviour, and for run, jump and spit they also move the blocker effect back to
 * BlockerPosition. CancelMutation undoes StartMutation and Block and restores the default
 * behaviour. The sorting layer saved in StartMutation and the BlockerEffect stored by Block are
 * shared between these calls, so StartMutation must run before CancelMutation.
 */
using System;
using UnityEngine;

public class BlockerMutation : CharacterMutation
{
    [GroupAttribute("UI")]
    public Transform MenuPrefab;
    private BlockerMenu menu;

    [GroupAttribute("Prefab")]
    public BlockerEffect BlockerPrefab;

    [GroupAttribute("Common")]
    public LayerMask FloorLayers;

    [GroupAttribute("Blocker")]
    public Vector2 BlockerRedirectSize;
    [GroupAttribute("Blocker")]
    public Vector2 BlockerPosition;

    [GroupAttribute("Explode")]
    public BlockerExplodeEffect BlockerExplodePrefab;
    [GroupAttribute("Explode")]
    public ExplosionAsset Explosion;
    [GroupAttribute("Explode")]
    public ExplosionMode ExplosionMode;
    [GroupAttribute("Explode")]
    public Vector2 ExplosionDetectionOffset;
    [GroupAttribute("Explode")]
    public float ExplosionDetectionRadius;

    [GroupAttribute("Run")]
    public Transform RunMenuPrefab;
    [GroupAttribute("Run")]
    public Vector2 RunRedirectSize;
    [GroupAttribute("Run")]
    public Vector2 RunPosition;

    [GroupAttribute("Scream")]
    public Transform ScreamPrefab;
    [GroupAttribute("Scream")]
    public Transform ScreamMenuPrefab;
    [GroupAttribute("Scream")]
    public ScreamAsset Scream;
    [GroupAttribute("Scream")]
    public float OrbitRadius = 3;
    [GroupAttribute("Scream")]
    public VisualEffect OrbitEffect;

    [GroupAttribute("Jump")]
    public Transform JumpMenuPrefab;
    [GroupAttribute("Jump")]
    public Vector2 MinJumpForce;
    [GroupAttribute("Jump")]
    public Vector2 MaxJumpForce;
    [GroupAttribute("Jump")]
    public Vector2 JumpPosition;

    [GroupAttribute("Renderer")]
    [SortingLayer]
    public String SortingLayer;

    private String defaultLayer;

    public BlockerEffect BlockerEffect { get; private set; }

    public override bool CanUse(CharacterBehaviour behaviour)
    {
        // The ray starts 0.15 units ahead of the capsule position in the facing direction (forward
        // means +x) and reaches 1.5 units down. Mutation is therefore allowed only with floor in
        // FloorLayers just ahead of the character.
        int raycount = Physics2D.RaycastNonAlloc(new Vector2(behaviour.Capsule.GetPosition().x + (behaviour.Mover.Orientation == Vector3.forward? 0.15f : -0.15f), behaviour.Capsule.GetPosition().y),
            Vector2.down, DetectionHelper.CastCheck, 1.5f, FloorLayers);

        return raycount > 0;
    }

    public override void StartMutation(Character character)
    {
        base.StartMutation(character);

        // The menu is spawned only once, under the HUD's screen-space canvas, and is reused by
        // later mutations.
        if (menu == null)
        {
            menu = ComponentSingleton<GamePoolManager>.Instance.Spawn(MenuPrefab, ComponentSingleton<GameHud>.Instance.ScreenSpaceCanvas.transform).GetComponent<BlockerMenu>();
        }

        // Until Block runs, the character cannot mutate again, sense, keep its attack target or
        // move.
        character.Behaviour.Mutation.CanMutate = false;
        character.Behaviour.EnableSenses(false);
        character.Behaviour.Attacker.RemoveTarget();
        character.Behaviour.Mover.Stop(false);

        character.Behaviour.gameObject.AddTags(Tag.NoForce);

        // The current layer is saved so that CancelMutation can restore it. A second StartMutation
        // without a cancel in between would overwrite the saved value with this.SortingLayer.
        this.defaultLayer = character.AnimationController.SortingLayer;
        character.AnimationController.SortingLayer = this.SortingLayer;

        menu.Open(this, character.Behaviour);
    }

    public void StopScreamerEffect(BlockerBehaviour behaviour)
    {
        behaviour.CancelScreamEffect();
    }

    public void StopRunEffect(BlockerBehaviour behaviour)
    {
        behaviour.StopEffect();
        // The blocker effect is put back at BlockerPosition after run, jump and spit;
        // StopScreamerEffect and StopBoomerEffect leave its position unchanged.
        this.BlockerEffect.transform.localPosition = this.BlockerPosition;
    }

    public void StopJumpEffect(BlockerBehaviour behaviour)
    {
        behaviour.CancelJumpEffect();
        this.BlockerEffect.transform.localPosition = this.BlockerPosition;
    }

    public void StopSpitEffect(BlockerBehaviour behaviour)
    {
        behaviour.CancelSpitEffect();
        this.BlockerEffect.transform.localPosition = this.BlockerPosition;
    }

    public void StopBoomerEffect(BlockerBehaviour behaviour)
    {
        behaviour.StopEffect();
    }

    public void Block(BlockerBehaviour behaviour, BlockerEffect.Direction direction)
    {
        // The vertical position is snapped before the effect is spawned relative to this transform
        // at BlockerPosition.
        behaviour.Mover.SnapVerticalPosition();

        this.BlockerEffect = ComponentSingleton<GamePoolManager>.Instance.Spawn(this.BlockerPrefab.transform, behaviour.transform, BlockerPosition).GetComponent<BlockerEffect>();

        // Configures the effect: its trigger is turned off and its detection box is set to
        // BlockerRedirectSize. It redirects in the given direction, skips the blocker's own
        // character and has no target mutation.
        this.BlockerEffect.Trigger.SetInactive();
        (this.BlockerEffect.Detection as BoxDetection).Size = this.BlockerRedirectSize;
        this.BlockerEffect.transform.parent = behaviour.transform;
        this.BlockerEffect.Redirect = true;
        this.BlockerEffect.SetDirection(direction);
        this.BlockerEffect.AvoidCharacter(behaviour.Character);
        this.BlockerEffect.TargetMutation = null;

        // Left faces Vector3.back and any other direction faces Vector3.forward, the same sign
        // convention that CanUse uses for its ray offset.
        behaviour.Mover.Orientation = direction == BlockerEffect.Direction.Left ? Vector3.back : Vector3.forward;

        behaviour.BlockerEffect = this.BlockerEffect;
        // Mutation is allowed again once blocking starts, lifting the lock set in StartMutation.
        behaviour.Mutation.CanMutate = true;

        behaviour.BlockerAnimation.PlayBlock();

        behaviour.AddTags(Tag.NoDanger);
    }

    public override void CancelMutation(Character character)
    {
        base.CancelMutation(character);

        CharacterBehaviour behaviour = character.Behaviour;

        // BlockerEffect is null if Block never ran. Otherwise the character is removed from the
        // effect's avoid list before the effect returns to the pool.
        if (this.BlockerEffect != null)
        {
            this.BlockerEffect.UnavoidCharacter(behaviour.Character);
            ComponentSingleton<GamePoolManager>.Instance.Despawn(this.BlockerEffect.transform);
            this.BlockerEffect = null;
        }

        behaviour.EnableSenses(true);

        behaviour.Freeze(false);
        behaviour.Vision.gameObject.SetActive(true);
        behaviour.AnimationController.SortingLayer = this.defaultLayer;
        behaviour.gameObject.RemoveTags(Tag.NoForce);

        // After these resets the character's Behaviour may be a different object, so it is read
        // again before the mover stops and NoDanger is removed.
        behaviour.Character.ResetToDefaultBehaviour();
        behaviour.Character.ResetToDefaultAnimController();

        behaviour = behaviour.Character.Behaviour;
        behaviour.Mover.Move(MoveSpeed.None, true);
        behaviour.RemoveTags(Tag.NoDanger);
    }
}
