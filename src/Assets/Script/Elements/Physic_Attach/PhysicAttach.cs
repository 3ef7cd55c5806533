/*
 * Holds a spawned rigidbody on a FixedJoint2D and lets it go once: on collision with a breaking
 * layer, on a Dettach signal, or at start. After the object is deserialized it may instantiate the
 * chosen prefab body from attachableObjects and connect it. BreakConnection disables the joint,
 * raises the dettach signal and event, and messages the released body. Half a second later it
 * disables the listed colliders.
 */
using Framework.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[SerializeInEditor(null, true, true, false)]
public class PhysicAttach : BaseComponent, IDeserializable
{
    /// <summary>
    /// One instance is shared by every DisableColliders coroutine.
    /// </summary>
    private static readonly WaitForSeconds WaitFewSeconds = new WaitForSeconds(0.5F);

    [SerializeField]
    private LayerMask breakingLayers;

    [SerializeField]
    private FixedJoint2D joint;

    [SerializeField]
    private Collider2D[] colliders;

    [SerializeInEditor, SerializeField]
    private AttachedObject attachedObject;

    [SerializeInEditor]
    private bool dettachOnStart;

    [SerializeInEditor, SerializeField]
    private Vector2 attachedAnchor;

    [SerializeField]
    private Vector2 anchor;

    [SerializeField]
    private AttachedObjectDictionary attachableObjects;

    [SerializeField]
    private UnityEvent onDettach;

    [HideInInspector, SerializeInEditor]
    public SignalSender OnDettach;

    #region IDeserializable callbacks
    public void OnDeserialized()
    {
    }

    public void OnGameObjectDeserialized()
    {
        if(CanExecute && attachedObject != 0 && attachableObjects.Count > 0)
        {
            // Placed so that its attachedAnchor lands on this joint's anchor, ignoring rotation
            // and scale: at (0, 0) with anchor (0, -1) and attachedAnchor (0, 0.5), the body
            // spawns at (0, -1.5).
            var body = Instantiate(attachableObjects[attachedObject], transform.position + (Vector3)anchor - (Vector3)attachedAnchor, Quaternion.identity);
            joint.connectedBody = body;
            joint.anchor = anchor;
            joint.connectedAnchor = attachedAnchor;
        }

        // Runs after the attach above, so a body created there is released at once; when no body
        // is connected, BreakConnection does nothing.
        if (dettachOnStart)
            BreakConnection();
    }
    #endregion

    public void OnCollisionEnter2D(Collision2D collision)
    {
        if (breakingLayers.ContainsLayer(collision.gameObject.layer))
        {
            BreakConnection();
        }
    }

    #region Public methods
    [SignalReceiver("Dettach")]
    public void BreakConnection()
    {
        // Disabling the joint first makes later calls, such as further collisions, do nothing.
        if (joint.enabled && joint.connectedBody != null)
        {
            joint.enabled = false;

            OnDettach.Send();
            onDettach.Invoke();

            joint.connectedBody.SendMessage("OnDettach", SendMessageOptions.DontRequireReceiver);

            StartCoroutine(DisableColliders());
        }
    }
    #endregion

    private IEnumerator DisableColliders()
    {
        yield return WaitFewSeconds;

        for(var i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = false;
        }
    }
}

[Serializable]
public class AttachedObjectDictionary : UnityDictionary<AttachedObject, Rigidbody2D>
{
    protected override void OnDeserialize()
    {
    }
}

public class AttachedObjectComparer : IEqualityComparer<AttachedObject>
{
    private static AttachedObjectComparer instance;
    public static AttachedObjectComparer Instance
    {
        get { return instance ?? (instance = new AttachedObjectComparer()); }
    }

    public bool Equals(AttachedObject x, AttachedObject y)
    {
        return x == y;
    }

    public int GetHashCode(AttachedObject type)
    {
        return (int)type;
    }
}
