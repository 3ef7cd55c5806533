/*
 * Wraps a Rigidbody2D that stays kinematic until it is thrown or released, and passes its spawn,
 * throw and collision moments on to Unity events. OnCreate makes the body kinematic.
 * OnDeserialized throws it at once when ThrowOnStart is set and CanExecute allows it, and the
 * Release signal only makes it dynamic. On despawn, a ResetPhysicObject snapshot writes the throw
 * settings back, clears the velocity and makes the body kinematic again.
 */
using Framework.Events;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

[SerializeInEditor("Physic Object")]
[RequireComponent(typeof(Rigidbody2D))]
public class PhysicObject : BaseComponent, IDeserializable
{
    [Serializable]
    private class Events
    {
        public UnityEvent OnSpawn;
        public UnityEvent OnThrow;

        /// <summary>
        /// Data stored under the name OnCollide loads into this field.
        /// </summary>
        [FormerlySerializedAs("OnCollide")]
        public Collision2DEvent OnCollisionEnter;
        public Collision2DEvent OnCollisionExit;
    }

    [SerializeField]
    private Rigidbody2D body;

    [SerializeField]
    private Collider2D collider;

    [SerializeField, SerializeInEditor("Throw On Start")]
    private bool throwOnStart;

    [SerializeField, SerializeInEditor("Direction")]
    private Vector2 startDirection;

    [SerializeField, SerializeInEditor("Force")]
    private float startForce;

    [SerializeField, SerializeInEditor("Mode")]
    private ForceMode2D forceMode;

    [SerializeField, SerializeInEditor("Report Collisions")]
    private bool reportCollisions = true;

    [SerializeField]
    private Events events;

    #region Properties
    public Rigidbody2D Body
    {
        get { return body; }
    }

    public Collider2D Collider
    {
        get { return collider; }
    }

    public Vector2 StartDirection
    {
        get { return startDirection; }
        set { startDirection = value; }
    }

    public float StartForce
    {
        get { return startForce; }
        set { startForce = value; }
    }

    public float GravityScale
    {
        get { return body.gravityScale; }
        set { body.gravityScale = value; }
    }

    public bool ThrowOnStart
    {
        get { return throwOnStart; }
        set { throwOnStart = value; }
    }
    #endregion

    protected override void OnCreate()
    {
        // Force body to be Kinematic
        body.isKinematic = true;
    }

    private void OnSpawned()
    {
        events.OnSpawn.Invoke();
    }

    #region IDeserializable callbacks
    public void OnDeserialized()
    {
        if (CanExecute && throwOnStart)
            Throw();
    }

    public void OnGameObjectDeserialized()
    {
    }
    #endregion

    public void OnCollisionEnter2D(Collision2D collision)
    {
        // collision.enabled is false for contacts the physics engine has disabled, such as those a
        // PlatformEffector2D lets pass, so those are not reported.
        if(reportCollisions && collision.enabled)
        {
            events.OnCollisionEnter.Invoke(collision);
        }
    }

    public void OnCollisionExit2D(Collision2D collision)
    {
        if(reportCollisions && collision.enabled)
        {
            events.OnCollisionExit.Invoke(collision);
        }
    }

    #region Public methods
    public void Throw()
    {
        body.isKinematic = false;
        // Scaling by mass removes mass from the result: direction (1, 0), force 5 and mass 2 apply
        // (10, 0), which in Impulse mode changes velocity by 5 and in Force mode accelerates by 5.
        body.AddForce(startDirection * startForce * Body.mass, forceMode);
        events.OnThrow.Invoke();
    }
    #endregion

    #region Signals
    [SignalReceiver]
    public void Release()
    {
        body.isKinematic = false;
    }
    #endregion

    #region Object Pool callbacks
    private void OnDespawned()
    {
        this.Reset<ResetPhysicObject, PhysicObject>(this);
    }

    /// <summary>
    /// Returns a snapshot holding the current throw direction, force and mode along with whatever
    /// the base snapshot stores.
    /// </summary>
    public override IResetComponent<BaseComponent> Save()
    {
        var reset = new ResetPhysicObject();
        reset.Save(this);
        return reset;
    }

    /// <summary>
    /// Keeps the throw settings as they were when saved, so values changed through StartDirection
    /// or StartForce during use are replaced on reset.
    /// </summary>
    protected class ResetPhysicObject : ResetBaseComponent, IResetComponent<PhysicObject>
    {
        private Vector2 startDirection;
        private float startForce;
        private ForceMode2D forceMode;

        public void Save(PhysicObject component)
        {
            base.Save(component);
            startDirection = component.startDirection;
            startForce = component.startForce;
            forceMode = component.forceMode;
        }

        public void Reset(PhysicObject component)
        {
            base.Reset(component);

            component.startDirection = startDirection;
            component.startForce = startForce;
            component.forceMode = forceMode;

            // A kinematic Rigidbody2D still moves by its velocity, so the velocity is cleared
            // along with switching back to kinematic.
            component.body.ResetVelocity();
            component.body.isKinematic = true;
        }
    }
    #endregion
}
