using UnityEngine;

/// <summary>
/// Base class for all behaviours implementing the <see cref="IStoppable"/> interface.
/// </summary>
[SelectionBase]
public abstract class BaseBehaviour : BaseComponent, IStoppable
{
    [SerializeField]
    private BaseAnimationController animationController;
    [ReadOnly]
    [SerializeField]
    private bool frozen;

    /// <summary>
    /// The associated Animation controller.
    /// </summary>
    public BaseAnimationController AnimationController
    {
        get { return animationController; }
    }

    /// <summary>
    /// Is the behaviour frozen (aka pause). Implementation is specific to child classes.
    /// </summary>
    public bool Frozen
    {
        get { return frozen; }
        private set { frozen = value; }
    }

    /// <summary>
    /// Stops coroutines on this behaviour and on its animation controller. The controller field may
    /// be left unassigned, hence the null check.
    /// </summary>
    public virtual void StopCurrentAction()
    {
        StopAllCoroutines();
        if (animationController != null)
        {
            animationController.StopAllCoroutines();
        }
    }

    /// <summary>
    /// Called when freezing the game.
    /// </summary>
    /// <param name="state">Freeze state of the <see cref="BaseBehaviour"/>.</param>
    public void Freeze(bool state = true)
    {
        Frozen = state;
    }

    /// <summary>
    /// Restores pooled state on despawn, so a respawned instance starts unfrozen.
    /// </summary>
    private void OnDespawned()
    {
        Reset<ResetBaseBehaviour, BaseBehaviour>(this);
    }

    public override IResetComponent<BaseComponent> Save()
    {
        var save = new ResetBaseBehaviour();
        save.Save(this);
        return save;
    }

    /// <summary>
    /// Save stores nothing beyond the base. Reset always clears frozen rather than restoring a
    /// saved value.
    /// </summary>
    protected class ResetBaseBehaviour : ResetBaseComponent,
        IResetComponent<BaseBehaviour>
    {
        public void Save(BaseBehaviour component)
        {
            base.Save(component);
        }

        public void Reset(BaseBehaviour component)
        {
            base.Reset(component);
            component.frozen = false;
        }
    }
}
