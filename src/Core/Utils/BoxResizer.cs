/*
 * Fits resizable components, detectors, and 2D and 3D box colliders to a Bounds value passed in
 * through a Parameters object. On create, the serialized MonoBehaviours are converted into
 * IResizable entries. Resize then forwards the bounds to those entries and sets each detector and
 * collider to the full bounds size minus a per-type reduction. It also moves this transform to the
 * bounds center.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;

public class BoxResizer : BaseComponent
{
    public List<IResizable> Resizables = new List<IResizable>();

    [SerializeField]
    [FormerlySerializedAs("ResizablesComponents")]
    private List<MonoBehaviour> resizablesComponents;

    public List<BoxDetection> Detectors;

    public List<BoxCollider> Colliders3D;
    [SerializeField]
    private Vector3 colliders3DReduction;
    [SerializeField]
    private Vector3 colliders3DOffset;

    public List<BoxCollider2D> Colliders2D;
    [SerializeField]
    private Vector2 colliders2DReduction;
    [SerializeField]
    private Vector2 colliders2DOffset;

    [SerializeField]
    private Vector2 detectorReduction;

    protected override void OnCreate()
    {
        base.OnCreate();
        // Entries that don't implement IResizable are logged and skipped rather than added.
        for (var i = 0; i < resizablesComponents.Count; ++i)
        {
            var componentMono = resizablesComponents[i];
            var resizable = componentMono as IResizable;
            if (resizable != null)
            {
                Resizables.Add(resizable);
            }
            else
            {
                Debug.LogWarning($"Trigger2DProxy: Cannot use {componentMono.name} as IResizable");
            }
        }
    }

    public void Resize(Parameters param = null)
    {
        // Nothing changes unless a Parameters object with a "bounds" entry is given.
        if (param != null && param.ContainsKey("bounds"))
        {
            var colliderBounds = param.GetValue<Bounds>("bounds");
            ApplyBounds(colliderBounds);
        }
    }

    private void ApplyBounds(Bounds colliderBounds)
    {
        for (int i = 0; i < Resizables.Count; i++)
        {
            Resizables[i].OnResize(colliderBounds);
        }

        for (int i = 0; i < Detectors.Count; i++)
        {
            // Extents are half-sizes, so doubling them gives the full size. Example: extents (1.5,
            // 1, 0.5) with detectorReduction (0.2, 0.2) give a detector of 2.8 by 1.8.
            Detectors[i].Size = new Vector2(colliderBounds.extents.x * 2, colliderBounds.extents.y * 2) - detectorReduction;
            // The transform moves only inside these loops, so when every list is empty it stays
            // where it was.
            transform.position = colliderBounds.center;
        }

        for (int i = 0; i < Colliders3D.Count; i++)
        {
            var collider = Colliders3D[i];
            collider.size = new Vector3(colliderBounds.extents.x * 2, colliderBounds.extents.y * 2, colliderBounds.extents.z * 2) - colliders3DReduction;
            // The collider center is a fixed offset relative to this transform, which the next
            // lines move to the bounds center.
            collider.center = colliders3DOffset;
            transform.localPosition = Vector3.zero;
            transform.position = colliderBounds.center;
        }

        for (int i = 0; i < Colliders2D.Count; i++)
        {
            var collider = Colliders2D[i];
            collider.size = new Vector2(colliderBounds.extents.x * 2, colliderBounds.extents.y * 2) - colliders2DReduction;
            collider.offset = colliders2DOffset;
            transform.position = colliderBounds.center;
        }
    }
}
