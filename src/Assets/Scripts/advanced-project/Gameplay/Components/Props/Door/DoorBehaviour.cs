/*
 * Makes a door prop that opens and closes through interaction or signals, blocks passage with its
 * solid colliders while closed, and can be broken permanently. The Interactable state holds the
 * door's condition: Active means open, Inactive means closed and Broken is final. Open and Close
 * decide by the first solid collider's enabled flag. A separate trigger counts objects on the
 * AutoCloseBy layers and closes the door when the last one leaves. After deserialization, the
 * start-open setting is applied.
 */
using System;
using DG.Tweening;
using Framework.Events;
using Gameplay.Components.Interactables;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

[RequireComponent(typeof(Interactable))]
[DisallowMultipleComponent]
[SerializeInEditor]
public class DoorBehaviour : PropBehaviour, IInteractable, ITrigger2D, IDeserializable
{
    [SerializeInEditor("Start Open")] private bool startOpen;
    [SerializeField] private Interactable interactable;
    [SerializeField] [FormerlySerializedAs("collider")] private BoxCollider2D[] colliders;
    [SerializeField] private BoxCollider2D visionCollider;
    [SerializeField] private BoxCollider2D trigger;
    [SerializeInEditor("Auto Close")] private bool autoClose = true;
    [SerializeField] private Events events;
    public LayerMask AutoCloseBy;
    [HideInInspector] [SerializeInEditor] public SignalSender OnOpen;
    [HideInInspector] [SerializeInEditor] public SignalSender OnClose;
    /// <summary>
    /// Tracks animation direction only. It is written by Open, Close and SetDoorState and is not
    /// linked to the colliders.
    /// </summary>
    [NonSerialized] public DoorState State;

    private DoorAnimationController doorAnimController;
    /// <summary>
    /// Number of auto-close objects currently inside the trigger.
    /// </summary>
    private int counter;

    public Interactable Interactable
    {
        get { return interactable; }
    }

    protected override void OnCreate()
    {
        doorAnimController = AnimationController as DoorAnimationController;
        // Forced to be a trigger so that it only counts objects and never blocks them.
        trigger.isTrigger = true;
    }

    protected override void OnAwake()
    {
        EnableColliders(true);

        Interactable.Behaviour = this;
        // Doors begin closed, with colliders on and state Inactive.
        Interactable.State = InteractableState.Inactive;
    }

    private void EnableColliders(bool active)
    {
        for (int ix = 0; ix < colliders.Length; ix++)
        {
            colliders[ix].enabled = active;
        }

        // The vision collider follows the solid ones 0.15 s later.
        Timer.DelayedCall(.15f, () => EnableVisionColliders(active));
    }

    private void EnableVisionColliders(bool active)
    {
        visionCollider.enabled = active;
    }

    public void OnDamage(Vector2 attackerPosition)
    {
        // Effects are placed at the door position plus the first collider's offset.
        doorAnimController.PlayDamage(transform.position + (Vector3) colliders[0].offset, attackerPosition);
    }

    public void OnBreak(Vector2 attackerPosition)
    {
        // Breaking is one-way: later breaks, opens, closes and trigger events all return early.
        if (Interactable.State == InteractableState.Broken)
            return;

        Interactable.State = InteractableState.Broken;
        EnableColliders(false);
        trigger.enabled = false;
        doorAnimController.PlayBreak(transform.position + (Vector3) colliders[0].offset, attackerPosition);
    }

    public void Use()
    {
        switch (Interactable.State)
        {
            case InteractableState.Active:
                Close();
                break;
            case InteractableState.Inactive:
                Open();
                break;
        }
    }

    [SignalReceiver]
    public void Open()
    {
        if (Interactable.State == InteractableState.Broken)
            return;

        // Enabled colliders mean the door is closed. The flag passed in tells the animator whether
        // a close was still in progress.
        if (colliders[0].enabled)
        {
            doorAnimController.OnOpen(State == DoorState.Closing);
            State = DoorState.Opening;
            SetOpen(true);
        }
    }

    [SignalReceiver]
    public void Close()
    {
        if (Interactable.State == InteractableState.Broken)
            return;

        // Disabled colliders mean the door is open. The flag tells the animator whether an open
        // was still in progress.
        if (!colliders[0].enabled)
        {
            doorAnimController.OnClose(State == DoorState.Opening);
            State = DoorState.Closing;
            SetOpen(false);
        }
    }

    private void SetOpen(bool open)
    {
        if (open)
        {
            Interactable.State = InteractableState.Active;
            EnableColliders(false);
            events.OnOpen.Invoke();
            OnOpen.Send();
        }
        else
        {
            Interactable.State = InteractableState.Inactive;
            EnableColliders(true);
            events.OnClose.Invoke();
            OnClose.Send();
        }
    }

    public void SetDoorState(DoorState doorState)
    {
        State = doorState;
    }

    public void OnTriggerEnter2D(Collider2D other)
    {
        if (Interactable.State == InteractableState.Broken)
            return;

        // Auto-close only ever closes the door and never opens it.
        if (autoClose && AutoCloseBy.ContainsLayer(other.gameObject.layer))
        {
            counter++;
        }
    }

    public void OnTriggerExit2D(Collider2D other)
    {
        if (Interactable.State == InteractableState.Broken)
            return;

        if (autoClose && AutoCloseBy.ContainsLayer(other.gameObject.layer))
        {
            counter--;

            // Example: two objects enter (2) and one leaves (1), so nothing happens; when the
            // second leaves (0) the door closes. The reset to 0 covers exits with no counted
            // enter.
            if (counter <= 0)
            {
                Close();
                counter = 0;
            }
        }
    }

    [Serializable]
    private class Events
    {
        public UnityEvent OnOpen;
        public UnityEvent OnClose;
    }

    public void OnDeserialized()
    {
    }

    public void OnGameObjectDeserialized()
    {
        // State and events are applied only when CanExecute holds, but the open animation pose is
        // set whenever startOpen is on.
        if (CanExecute)
        {
            SetOpen(startOpen);
        }

        if (startOpen)
        {
            doorAnimController.SetOpen();
        }
    }
}
