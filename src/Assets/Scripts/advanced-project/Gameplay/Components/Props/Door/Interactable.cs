/*
 * Component, one per object, holding a behaviour and a state, both hidden from the inspector.
 */
using UnityEngine;

namespace Gameplay.Components.Interactables
{
    [DisallowMultipleComponent]
    public class Interactable : BaseComponent
    {
        [HideInInspector]
        public BaseBehaviour Behaviour;

        [HideInInspector]
        public InteractableState State;
    }
}
