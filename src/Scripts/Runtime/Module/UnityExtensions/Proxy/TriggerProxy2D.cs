/*
 * Relays 2D trigger enter and exit messages to the serialized targets that implement ITrigger2D,
 * filtered once at Awake, with reportEnter and reportExit muting each kind. It implements
 * ITrigger2D itself, so one proxy can list another as a target and chain the relay.
 */
using System.Collections.Generic;
using UnityEngine;

public class TriggerProxy2D : BaseComponent, ITrigger2D {
    [SerializeField]
    private bool reportEnter = true;

    [SerializeField]
    private bool reportExit = true;

    [SerializeField]
    private MonoBehaviour[] targets;

    private readonly List<ITrigger2D> triggerReceivers = new List<ITrigger2D>();

    protected override void OnAwake() {
        for (var i = 0; i < targets.Length; ++i) {
            var target = targets[i];
            var receiver = target as ITrigger2D;

            if (receiver != null) {
                triggerReceivers.Add(receiver);
            } else {
                // Logs the target's object name rather than its type.
                Debug.LogWarning("TriggerProxy2D: Cannot use " + target.name + " as ITrigger2D");
            }
        }
    }

    public void OnTriggerEnter2D(Collider2D other) {
        if (reportEnter) {
            for (var i = 0; i < triggerReceivers.Count; ++i) {
                triggerReceivers[i].OnTriggerEnter2D(other);
            }
        }
    }

    public void OnTriggerExit2D(Collider2D other) {
        if (reportExit) {
            for (var i = 0; i < triggerReceivers.Count; ++i) {
                triggerReceivers[i].OnTriggerExit2D(other);
            }
        }
    }
}
