/*
 * Handles damage and death events for a breakable prop. Damage only plays the hit animation. Death
 * sets IsActive to false, disables every assigned 2D collider and plays the destroy animation.
 * Both handlers skip the animation when the inherited animation controller is not a breakable-prop
 * controller.
 */
using UnityEngine;

[DisallowMultipleComponent]
[SerializeInEditor]
public class BreakableProp : PropBehaviour
{
    [SerializeField]
    private Collider2D[] colliders;

    [SerializeInEditor("Is Active")]
    public bool IsActive = true;

    /// <summary>
    /// This is null when the inherited controller is missing or is of another type, because `as`
    /// gives null instead of throwing.
    /// </summary>
    private BreakablePropAnimationController BreakableAnimation
    {
        get { return AnimationController as BreakablePropAnimationController; }
    }

    public void OnDamage(Parameters parameters)
    {
        if (BreakableAnimation != null)
        {
            BreakableAnimation.PlayDamage();
        }
    }

    public void OnDie(Parameters parameters)
    {
        IsActive = false;

        if (colliders != null)
        {
            for (int i = 0; i < colliders.Length; i++)
            {
                colliders[i].enabled = false;
            }
        }

        if (BreakableAnimation != null)
        {
            BreakableAnimation.PlayDestroy();
        }
    }
}
