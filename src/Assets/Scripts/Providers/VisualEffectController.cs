using UnityEngine;

/// <summary>
/// Mantains the lifetime of a particle or animation systems used as VFX.
/// Maintains the sorting layer and the despawn conditions.
/// </summary>
public class VisualEffectController : BaseComponent
{
    public bool DespawnOnDisable = true;

    // The particle system.
    [SerializeField]
    private ParticlePlayer particlePlayer = null;

    // The animator.
    [SerializeField]
    private Animator animator = null;

    // Cached renderers to set the sorting layer.
    private Renderer[] renderers = null;

    /// <summary>
    /// despawned starts true, so CanDespawn is false until the pool sends OnSpawned. An effect not
    /// spawned through the pool is never despawned here.
    /// </summary>
    private bool despawned = true;

    // Determines if the effect will despawn when the animation changes.
    public bool DespawnOnAnimChange = false;

    private bool started = false;

    /// <summary>
    /// Gets the animator component.
    /// </summary>
    public Animator Animator
    {
        get { return animator; }
    }


    #region Unity Method

    private void Start()
    {
        // Until Start runs, CanDespawn is false, so a disable before the first frame does not
        // despawn.
        started = true;
    }

    private void OnSpawned()
    {
        despawned = false;
    }

    #endregion Unity Method


    /// <summary>
    /// Stops the particle system. Animations are not stoped.
    /// </summary>
    public void Stop()
    {
        // With a particle player only emission stops and the object stays spawned. Otherwise the
        // object is despawned at once.
        if (particlePlayer != null)
        {
            particlePlayer.StopEmition();
        }
        else if(CanDespawn())
        {
            ComponentSingleton<GamePoolManager>.Instance.Despawn(transform);
        }
    }

    /// <summary>
    /// Sets the sorting layer of this effect.
    /// </summary>
    /// <param name="sortingLayer">Layer.</param>
    /// <param name="sortingOrder">Order.</param>
    public void SetOrder(int sortingLayer, int sortingOrder)
    {
        if (renderers == null)
        {
            // Renderers are cached on the first call, so renderers added under this object later
            // are not updated.
            renderers = GetComponentsInChildren<Renderer>();
        }

        if (renderers != null)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                Renderer render = renderers[i];
                render.sortingLayerID = sortingLayer;
                render.sortingOrder = sortingOrder;
            }
        }
    }

    #region Unity Method

    private void OnDisable()
    {
        if (DespawnOnDisable && CanDespawn())
        {
            // On disable the despawn is deferred to the end of the frame instead of running at
            // once as in Stop.
            ComponentSingleton<GamePoolManager>.Instance.DespawnAtEndOfFrame(transform);
        }
    }

    private void OnDespawned()
    {
        despawned = true;
    }

    private bool CanDespawn()
    {
        // Despawning needs a started, pool-spawned effect, an application that is not closing, and
        // an existing pool manager.
        return started && ApplicationClosing == false && despawned == false && ComponentSingleton<GamePoolManager>.HasInstance();
    }

    #endregion Unity Method
}
