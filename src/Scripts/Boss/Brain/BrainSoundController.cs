/*
 * Plays the brain boss's sounds. Charge and fire are long-lived FMOD event instances, created
 * lazily and started and stopped by the attack calls; the other cues are one-shots at the object's
 * position. The beam sequence runs Charge, then Fire, which fades the charge out, then FireEnd.
 * Hit, Die and destruction fade out both events.
 */
using FMOD.Studio;
using FMODUnity;

public class BrainSoundController : BaseComponent
{
    [UnityEngine.SerializeField]
    private FMODAsset fireEnd;
    [UnityEngine.SerializeField]
    private FMODAsset circularAttack;
    [UnityEngine.SerializeField]
    private FMODAsset shield;
    [UnityEngine.SerializeField]
    private FMODAsset shieldBreak;
    [UnityEngine.SerializeField]
    private FMODAsset damage;
    [UnityEngine.SerializeField]
    private FMODAsset die;

    private FMOD.Studio.EventInstance chargeEvent;
    private FMOD.Studio.EventInstance fireEvent;

    private FMOD.Studio.EventInstance ChargeEvent
    {
        get
        {
            // An invalid handle, including the default one, gets a new instance from SoundManager.
            if (!chargeEvent.isValid())
                return chargeEvent = SoundManager.GetEvent("event:/Humans/Boss_Brain_Charge");
            return chargeEvent;
        }
    }

    private FMOD.Studio.EventInstance FireEvent
    {
        get
        {
            if (!fireEvent.isValid())
                return fireEvent = SoundManager.GetEvent("event:/Humans/Boss_Brain_Fire");
            return fireEvent;
        }
    }

    public void Start()
    {
        StopEvents();
        // The position is set only here, so the charge and fire sounds stay where the object was
        // at Start; the StopEvents call above has already created both instances through their
        // getters.
        FMOD.ATTRIBUTES_3D transformPostion = RuntimeUtils.To3DAttributes(transform.position);
        ChargeEvent.set3DAttributes(transformPostion);
        FireEvent.set3DAttributes(transformPostion);
    }

    public void OnDestroy()
    {
        // Skips cleanup when execution is not allowed or the application is shutting down.
        if (!CanExecute || ApplicationClosing) return;
        StopEvents();
    }

    public void Charge()
    {
        ChargeEvent.start();
    }

    public void Fire()
    {
        ChargeEvent.stop(STOP_MODE.ALLOWFADEOUT);
        FireEvent.start();
    }

    public void FireEnd()
    {
        FireEvent.stop(STOP_MODE.ALLOWFADEOUT);
        // This cue plays at the world origin rather than at the object.
        SoundManager.PlayOneShot(fireEnd, UnityEngine.Vector3.zero);
    }

    public void Hit()
    {
        StopEvents();
    }

    public void StopEvents()
    {
        ChargeEvent.stop(STOP_MODE.ALLOWFADEOUT);
        FireEvent.stop(STOP_MODE.ALLOWFADEOUT);
    }

    public void FireCircular()
    {
        SoundManager.PlayOneShot(circularAttack, transform.position);
    }

    public void Shield()
    {
        SoundManager.PlayOneShot(shield, transform.position);
    }

    public void ShieldBreak()
    {
        SoundManager.PlayOneShot(shieldBreak, transform.position);
    }

    public void Damage()
    {
        SoundManager.PlayOneShot(damage, transform.position);
    }

    public void Die()
    {
        StopEvents();
        SoundManager.PlayOneShot(die, transform.position);
    }
}
