/*
 * Lets a character use the interactable object on a target or any of its parents, with a cooldown
 * that starts after each successful use. The query methods treat a missing interactable as having
 * a null behaviour and a Broken state.
 */
using Gameplay.Components.Interactables;
using UnityEngine;

[DisallowMultipleComponent]
public class Interact : BaseComponent
{
    [SerializeField]
    private Timer cooldown;

    public bool IsReady()
    {
        // A cooldown that was never started counts as ready, so the first interaction is allowed.
        return !cooldown.Started || cooldown.IsComplete();
    }

    public BaseBehaviour GetInteractableBehaviour(GameObject target)
    {
        Interactable interactable = GetInteractable(target);
        return interactable != null ? interactable.Behaviour : null;
    }

    public InteractableState GetInteractableState(GameObject target)
    {
        Interactable interactable = GetInteractable(target);
        return interactable != null ? interactable.State : InteractableState.Broken;
    }

    public bool TryInteract(GameObject target)
    {
        Interactable interactable = GetInteractable(target);
        if (interactable == null || interactable.State == InteractableState.Broken || !IsReady())
        {
            return false;
        }

        // Only behaviours that implement IInteractable can be used; any other behaviour returns
        // false and does not start the cooldown.
        IInteractable usable = interactable.Behaviour as IInteractable;
        if (usable == null)
        {
            return false;
        }

        usable.Use();
        cooldown.Start();
        return true;
    }

    private static Interactable GetInteractable(GameObject target)
    {
        return target != null ? target.GetComponentInParent<Interactable>() : null;
    }
}
