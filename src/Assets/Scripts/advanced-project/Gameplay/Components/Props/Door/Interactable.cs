using UnityEngine;

/// <summary>
/// Makes a prop usable by characters: holds the behaviour to use and its current state.
/// </summary>
[DisallowMultipleComponent]
public class Interactable : BaseComponent
{
    [HideInInspector]
    public BaseBehaviour Behaviour;

    [HideInInspector]
    public InteractableState State;
}
