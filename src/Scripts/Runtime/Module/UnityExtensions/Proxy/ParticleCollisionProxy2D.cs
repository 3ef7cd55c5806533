/*
 * Relays particle collision messages to the serialized targets that implement
 * IParticleCollision2D, filtered once at Awake; targets of other types are logged and left out.
 * Unlike the other two proxies, it has no flag to switch forwarding off.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleCollisionProxy2D : BaseComponent {
    [SerializeField]
    private MonoBehaviour[] targets;

    private readonly List<IParticleCollision2D> collisionReceivers = new List<IParticleCollision2D>();

    protected override void OnAwake() {
        for (var i = 0; i < targets.Length; ++i) {
            var target = targets[i];
            var receiver = target as IParticleCollision2D;

            if (receiver != null) {
                collisionReceivers.Add(receiver);
            } else {
                Debug.LogWarning("PartcileCollisionProxy2D: Cannot use " + target.GetType() + " as IParticleCollision2D");
            }
        }
    }

    public void OnParticleCollision(GameObject collision) {
        for (int i = 0; i < collisionReceivers.Count; ++i) {
            collisionReceivers[i].OnParticleCollision(collision);
        }
    }
}
