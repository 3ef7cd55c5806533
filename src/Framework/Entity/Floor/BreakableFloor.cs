/*
 * A floor that cracks while bodies stand on it and collapses when OnBreak is called. A collision
 * counter starts the walk effect and crack sound with the first contact, and stops the sound when
 * the last contact leaves. OnBreak acts only while the floor is active. Deactivation disables the
 * trigger and colliders, destroys the animation controller and shakes the camera, after which the
 * break effect and collapse sound play.
 */
using UnityEngine;

/// <summary>
/// Floor that brutally breaks after entering a trigger.
/// </summary>
public class BreakableFloor : BaseComponent, IActivable, ICollision2D
{
    public Trigger Trigger;
    public BoxCollider2D[] Colliders;
    public BreakableFloorAnimationController AnimController;

    [SerializeField]
    private SoundPlayer collapseSound;

    [SerializeField]
    private SoundEventPlayer crackSound;

    /// <summary>
    /// Number of current collisions; the crack effect starts at the first one and the sound stops
    /// when the count falls back to zero.
    /// </summary>
    private int onFloorCount;

    public void OnDamage()
    {
        // nothing
    }

    public void OnBreak()
    {
        // The IsActive check makes repeated breaks do nothing once the floor has been deactivated.
        if (IsActive)
        {
            SetInactive();
            AnimController.ShowBreakEffect();

            crackSound.Stop();
            collapseSound.Play();
        }        
    }

    #region Activation

    #region IActivable implementation

    public virtual bool IsActive
    {
        get { return enabled; }
    }

    /// <summary>
    /// Only re-enables the component; the colliders and trigger keep the state SetInactive gave
    /// them.
    /// </summary>
    public virtual void SetActive()
    {
        enabled = true;
    }

    public void SetActive(bool state)
    {
        if (state)
            SetActive();
        else
            SetInactive();
    }

    public virtual void SetInactive()
    {
        enabled = false;
        if (Trigger != null)
        {
            Trigger.SetInactive();
        }
        for (int i = 0; i < Colliders.Length; i++)
        {
            Colliders[i].enabled = false;
        }
        AnimController.Destroy();

        ComponentSingleton<CameraShaker>.Instance.Shake(transform.position, 1f, 1f, 2.5f, 20, 45);
    }

    public virtual void ToggleActivation()
    {
        SetActive(!IsActive);
    }

    public void OnCollisionEnter2D(Collision2D other)
    {
        if (onFloorCount <= 0)
        {
            AnimController.ShowWalkEffect();
            crackSound.Play();
        }

        onFloorCount ++;
    }

    public void OnCollisionExit2D(Collision2D other)
    {
        onFloorCount--;
        if (onFloorCount <= 0)
        {
            crackSound.Stop();
        }
    }

    #endregion #Region IActivable implementation

    #endregion #Region Activation
}
