/*
 * Relays the 2D collision enter and exit messages this object receives to other components. At
 * Awake it keeps only the serialized targets that implement ICollision2D and logs the rest.
 * reportEnter and reportExit can each mute one kind of message.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollisionProxy2D : BaseComponent {
    [SerializeField]
    private bool reportEnter = true;

    [SerializeField]
    private bool reportExit = true;

    [SerializeField]
    private MonoBehaviour[] targets;

    private readonly List<ICollision2D> collisionReceivers = new List<ICollision2D>();

    protected override void OnAwake() {
        for (var i = 0; i < targets.Length; ++i) {
            var target = targets[i];
            var receiver = target as ICollision2D;

            if (receiver != null) {
                collisionReceivers.Add(receiver);
            } else {
                Debug.LogWarning("CollisionProxy2D: Cannot use " + target.GetType() + " as ICollision2D");
            }
        }
    }

    /// <summary>
    /// Receivers are called in the order they appear in targets.
    /// </summary>
    public void OnCollisionEnter2D(Collision2D other) {
        if (reportEnter) {
            for (var i = 0; i < collisionReceivers.Count; ++i) {
                collisionReceivers[i].OnCollisionEnter2D(other);
            }
        }
    }

    public void OnCollisionExit2D(Collision2D other) {
        if (reportExit) {
            for (var i = 0; i < collisionReceivers.Count; ++i) {
                collisionReceivers[i].OnCollisionExit2D(other);
            }
        }
    }
}
