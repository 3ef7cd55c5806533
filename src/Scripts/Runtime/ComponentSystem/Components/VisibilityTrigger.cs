/*
 * Forwards the renderer's became-visible and became-invisible messages to inspector-assigned
 * UnityEvents, skipping them while CanExecute is false or ApplicationClosing is true.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Renderer))]
public class VisibilityTrigger : BaseComponent {
    [SerializeField]
    private UnityEvent onBecameVisible;

    [SerializeField]
    private UnityEvent onBecameInvisible;

    public void OnBecameVisible() {
        if (CanExecute && !ApplicationClosing) {
            onBecameVisible.Invoke();
        }
    }

    public void OnBecameInvisible() {
        if (CanExecute && !ApplicationClosing) {
            onBecameInvisible.Invoke();
        }
    }

}
