/*
 * Sets up a breakable prop: collider size and offset, the animation controller with this asset,
 * the maximum health, and, if requested, the interaction menu. Only the PropInteraction is
 * optional; the collider, the animation controller and the Health are used without checks, so the
 * prefab must contain them.
 */
using UnityEngine;

public class BreakablePropAsset : CustomAssetObject
{
    [Group("Animations")]
    public tk2dSpriteAnimation Animation;

    [Group("Animations"), ClipChooser(nameof(Animation))]
    public string ActiveAnimation;

    [Group("Animations"), ClipChooser(nameof(Animation))]
    public string InactiveAnimation;

    [Group("Animations"), ClipChooser(nameof(Animation))]
    public string HitAnimation;

    [Group("Animations"), ClipChooser(nameof(Animation))]
    public string BrokenAnimation;

    [Group("Collisions")]
    public Vector2 ColliderSize;

    [Group("Collisions")]
    public Vector2 ColliderOffset;

    [Group("Health")]
    public int MaxHp;

    [Group("Interaction")]
    public bool UserInteractable;

    [Group("Interaction")]
    public Vector2 MenuOffset;

    /// <inheritdoc/>
    public override void LoadFromAsset(GameObject gameObject)
    {
        base.LoadFromAsset(gameObject);

        var boxCollider = gameObject.GetComponentInChildren<BoxCollider2D>();
        var animationController = gameObject.GetComponentInChildren<BreakablePropAnimationController>();
        var health = gameObject.GetComponentInChildren<Health>();
        var propInteraction = gameObject.GetComponentInChildren<PropInteraction>();

        // A missing BoxCollider2D child makes this line throw.
        boxCollider.size = ColliderSize;
        boxCollider.offset = ColliderOffset;

        animationController.SharedAsset = this;
        animationController.DefaultAnimationLibrary = Animation;
        // The controller gets this asset and its library before Initialize.
        animationController.Initialize();

        health.MaxHp = MaxHp;
        // RestoreHp is called after MaxHp is set, so it works from the new maximum.
        health.RestoreHp();

        // Props that are not interactable leave the PropInteraction as the prefab had it.
        if(UserInteractable && propInteraction != null)
        {
            propInteraction.enabled = true;
            propInteraction.EditorVisibility = true;
            propInteraction.MenuOffset = MenuOffset;
        }
    }
}
