/*
 * Exposes a serialized parent Transform for a renderer, falling back to its own transform when
 * unset.
 */
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(Renderer))]
public class RendererParent : BaseComponent {
    [SerializeField]
    private Transform parent;

    public Transform Parent {
        get { return parent == null ? transform : parent; }
    }
}
