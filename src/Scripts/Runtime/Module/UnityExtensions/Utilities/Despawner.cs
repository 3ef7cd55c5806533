/*
 * Returns target, or its own transform when target is unset, to the pool when Despawn is called.
 */
using UnityEngine;

public class Despawner : BaseComponent {
    [SerializeField]
    private Transform target;

    protected override void OnAwake() {
        if (target == null) {
            target = transform;
        }
    }

    public void Despawn() {
        GamePoolManager.Instance.Despawn(target);
    }
}
