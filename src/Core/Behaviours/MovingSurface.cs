using UnityEngine;

/// <summary>
/// A belt that moves its surface.
/// </summary>
[SerializeInEditor]
public class MovingSurface : BaseComponent, IActivable
{
    /// <summary>
    /// The surface.
    /// </summary>
    [SerializeField]
    private SurfaceEffector2D surface;

    /// <summary>
    /// The collider 2D.
    /// </summary>
    [SerializeField]
    private Collider2D collider;

    /// <summary>
    /// Indicates if the behaviour is active.
    /// </summary>
    private bool active = true;

    /// <summary>
    /// Get/sets if the behaviour is active.
    /// </summary>
    [SerializeInEditor]
    public bool IsActive
    {
        get
        {
            return active;
        }

        private set
        {
            active = value;
            // In edition mode the effector and collider stay off whatever the value. The flag
            // still records the value and applies it outside edition mode.
            surface.enabled = !(Execution.SceneMode == Execution.Mode.Edition) && value;
            collider.enabled = surface.enabled;
        }
    }

    /// <summary>
    /// Get/sets the Speed.
    /// </summary>
    [SerializeInEditor]
    public float Speed
    {
        get
        {
            return surface.speed;
        }
        set
        {
            surface.speed = value;
        }
    }

    /// <summary>
    /// Get/sets the ForceScale.
    /// </summary>
    [SerializeInEditor]
    private float ForceScale
    {
        get
        {
            return surface.forceScale;
        }
        set
        {
            surface.forceScale = value;
        }
    }

    /// <summary>
    /// Raises the create event.
    /// </summary>
    protected override void OnCreate()
    {
        // The effector stays off until Start applies the real state at the end of the first frame.
        surface.enabled = false;
    }

    /// <summary>
    /// Raises the start event.
    /// </summary>
    private System.Collections.IEnumerator Start()
    {
        yield return Wait.ForEndOfFrame;
        // This applies the same rule as the IsActive setter: never enabled in edition mode.
        surface.enabled = Execution.SceneMode != Execution.Mode.Edition && IsActive;
        collider.enabled = surface.enabled;
    }

    /// <summary>
    /// Raises the trigger enter2 d event.
    /// </summary>
    /// <param name="collision">Collision.</param>
    public void OnTriggerEnter2D(Collider2D collision)
    {
        Character character;
        if (collision.gameObject.GetComponentInChildren(out character))
        {
            // A character with a patroller is pushed through it; only characters without one are
            // pushed through their mover. A spit is looked up only on the collider's own
            // GameObject.
            if (character.Components.Patroller != null)
            {
                character.Components.Patroller.Push();
            }
            else
            {
                character.Components.Mover.Push();
            }
        }
        else
        {
            SpitBehaviour spit = collision.GetComponent<SpitBehaviour>();
            if (spit != null)
            {
                spit.Push();
            }
        }
    }

    /// <summary>
    /// Sets the activation.
    /// </summary>
    /// <param name="state">State.</param>
    public void SetActive(bool state)
    {
        IsActive = state;
    }

    /// <summary>
    /// Activates the behaviour.
    /// </summary>
    [SignalReceiver]
    public void SetActive()
    {
        SetActive(true);
    }

    /// <summary>
    /// Desactivates the behaviour.
    /// </summary>
    [SignalReceiver]
    public void SetInactive()
    {
        SetActive(false);
    }

    /// <summary>
    /// Toogles the activation.
    /// </summary>
    [SignalReceiver]
    public void ToggleActivation()
    {
        SetActive(!IsActive);
    }
}
