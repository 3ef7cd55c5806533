/*
 * Plays the chemist boss's sounds. Four FMOD event instances, for charge, vomit, inhale and talk,
 * are created lazily through their properties. Update moves them with the boss every frame: inhale
 * tracks the heart transform and the rest track the vomit transform. One-shot cues play at the
 * eye, heart or vomit transform, and eye fall and death first fade out the charge, vomit and
 * inhale events.
 */
using FMOD;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class ChemistSoundController : BaseComponent
{
    [SerializeField]
    private ChemistBehaviour behaviour;
    [SerializeField]
    private ChemistAnimationController animation;

    [SerializeField]
    private Transform eyeTransform;
    [SerializeField]
    private Transform heartTransform;
    [SerializeField]
    private Transform vomitTransform;

    [SerializeField]
    private FMODAsset laugh;
    [SerializeField]
    private FMODAsset hit;
    [SerializeField]
    private FMODAsset eyeHit;
    [SerializeField]
    private FMODAsset eyeFall;
    [SerializeField]
    private FMODAsset heartBeat;
    [SerializeField]
    private FMODAsset heartDie;
    [SerializeField]
    private FMODAsset openBelly;
    [SerializeField]
    private FMODAsset die;

    private FMOD.Studio.EventInstance chargeEvent;
    private FMOD.Studio.EventInstance vomitEvent;
    private FMOD.Studio.EventInstance inhaleEvent;
    private FMOD.Studio.EventInstance talkEvent;

    private FMOD.Studio.EventInstance ChargeEvent
    {
        get
        {
            // A default or released handle fails isValid, so a new instance is fetched on the next
            // access.
            if (!chargeEvent.isValid())
                return chargeEvent = SoundManager.GetEvent("event:/Humans/BossFinal_ChargeLoop");
            return chargeEvent;
        }
    }

    private FMOD.Studio.EventInstance VomitEvent
    {
        get
        {
            if (!vomitEvent.isValid())
                return vomitEvent = SoundManager.GetEvent("event:/Humans/BossFinal_Vomit");
            return vomitEvent;
        }
    }

    private FMOD.Studio.EventInstance InhaleEvent
    {
        get
        {
            if (!inhaleEvent.isValid())
                return inhaleEvent = SoundManager.GetEvent("event:/Humans/BossFinal_Vacum");
            return inhaleEvent;
        }
    }

    private FMOD.Studio.EventInstance TalkEvent
    {
        get
        {
            if (!talkEvent.isValid())
                return talkEvent = SoundManager.GetEvent("event:/Humans/Character_Talk");
            return talkEvent;
        }
    }

    /// <summary>
    /// Both start at the origin; Update overwrites only the position, keeping the other attributes
    /// from this conversion.
    /// </summary>
    private FMOD.ATTRIBUTES_3D vomitPosition = RuntimeUtils.To3DAttributes(Vector3.zero);
    private FMOD.ATTRIBUTES_3D bellyPosition = RuntimeUtils.To3DAttributes(Vector3.zero);

    public void Start()
    {
        // Stopping through the getters also creates the three instances.
        StopEvents();
    }

    public void Update()
    {
        // vomitTransform and heartTransform must be assigned, as they are read every frame.
        vomitPosition.position = RuntimeUtils.ToFMODVector(vomitTransform.position);
        bellyPosition.position = RuntimeUtils.ToFMODVector(heartTransform.position);
        ChargeEvent.set3DAttributes(vomitPosition);
        VomitEvent.set3DAttributes(vomitPosition);
        InhaleEvent.set3DAttributes(bellyPosition);
        TalkEvent.set3DAttributes(vomitPosition);
    }

    public void OnDestroy()
    {
        // Skips cleanup when execution is not allowed or the application is shutting down.
        if (!CanExecute || ApplicationClosing) return;
        StopEvents();
    }

    public void LaughSound()
    {
        SoundManager.PlayOneShot(laugh, vomitTransform.position);
    }

    public void DamageSound()
    {
        SoundManager.PlayOneShot(hit, vomitTransform.position);
    }

    public void HitEyeSound()
    {
        SoundManager.PlayOneShot(eyeHit, eyeTransform.position);
    }

    public void EyeFallSound()
    {
        StopEvents();
        // The events are faded first so that only the eye-fall cue remains.
        SoundManager.PlayOneShot(eyeFall, eyeTransform.position);
    }

    public void HeartBeatSound()
    {
        // Heartbeats stay silent until the animation controller reports the belly open.
        if (animation.BellyIsOpen)
        {
            SoundManager.PlayOneShot(heartBeat, heartTransform.position);
        }
    }

    public void HeartDieSound()
    {
        SoundManager.PlayOneShot(heartDie, heartTransform.position);
    }

    public void BellySound()
    {
        SoundManager.PlayOneShot(openBelly, heartTransform.position);
    }

    public void DeathSound()
    {
        StopEvents();
        SoundManager.PlayOneShot(die, vomitTransform.position);
    }

    public void StartTalkSound()
    {
        TalkEvent.start();
        TalkEvent.setParameterValue("TalkSelect", 19F);
    }

    public void StopTalkSound()
    {
        // Talk is stopped only here; StopEvents leaves it playing.
        TalkEvent.stop(STOP_MODE.ALLOWFADEOUT);
    }

    public void ChargeSound()
    {
        ChargeEvent.start();
    }

    public void VomitStartSound()
    {
        VomitEvent.start();
    }

    public void VomitEndSound()
    {
        VomitEvent.stop(STOP_MODE.ALLOWFADEOUT);
    }

    public void InhaleStartSound()
    {
        InhaleEvent.start();
    }

    public void InhaleEndSound()
    {
        InhaleEvent.stop(STOP_MODE.ALLOWFADEOUT);
    }

    /// <summary>
    /// Fades rather than cuts the three events, so they tail off after eye fall, death or
    /// destruction.
    /// </summary>
    public void StopEvents()
    {
        ChargeEvent.stop(STOP_MODE.ALLOWFADEOUT);
        VomitEvent.stop(STOP_MODE.ALLOWFADEOUT);
        InhaleEvent.stop(STOP_MODE.ALLOWFADEOUT);
    }
}
