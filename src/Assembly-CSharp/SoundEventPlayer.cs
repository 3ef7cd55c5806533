/*
 * Owns one FMOD event instance for a serialized FMOD asset and plays it at the object's position.
 * While FollowObject is set, Update pushes the position whenever the transform reports a change.
 * Each public call returns early when no asset is set. When PlayAutomaticaly is set, the sound
 * plays on Start and on OnSpawned. Despawning or destroying stops it, with or without fadeout.
 */
using UnityEngine;
using UnityEngine.Serialization;
using FMOD.Studio;
using FMODUnity;


public class SoundEventPlayer : BaseComponent {
    [UnityEngine.SerializeField]
    private bool playAutomaticaly = true;

    [UnityEngine.SerializeField]
    private bool fadeout = true;

    [UnityEngine.SerializeField]
    private FMODAsset sound;

    private EventInstance soundEvent;

    public bool FollowObject = true;

    /// <summary>
    /// This struct is reused for every position update; only its position is overwritten.
    /// </summary>
    private FMOD.ATTRIBUTES_3D attribute3D = RuntimeUtils.To3DAttributes(Vector3.zero);

    private EventInstance SoundEvent {
        get {
            if (this.soundEvent.isValid() == false) {
                // The instance is built from sound.id the first time it is needed, or whenever the
                // stored handle is invalid.
                return this.soundEvent = SoundManager.GetEvent(this.sound.id);
            }
            else {
                return this.soundEvent;
            }
        }
    }

    public FMODAsset Sound {
        get {
            return this.sound;
        }
        set {
            this.sound = value;
        }
    }

    public bool IsPlaying { get; private set; }

    public bool PlayAutomaticaly {
        get {
            return this.playAutomaticaly;
        }
        set {
            this.playAutomaticaly = value;
        }
    }

    public bool Fadeout {
        get {
            return this.fadeout;
        }
        set {
            this.fadeout = value;
        }
    }

    private void Start() {
        if (PlayAutomaticaly) {
            Play();
        }
    }

    void OnSpawned() {
        this.Start();
    }

    private void Update() {
        if (this.sound == null) {
            return;
        }

        // Only a moved transform updates the 3D position after Play has set it once.
        if (FollowObject && this.transform != null && this.transform.hasChanged) {
            this.SetPosition();
        }
    }

    private void SetPosition() {
        this.attribute3D.position = this.transform.position.ToFMODVector();
        this.SoundEvent.set3DAttributes(this.attribute3D);
    }

    public void PlayWithParam(string param, float value) {
        if (sound == null) {
            return;
        }

        // The parameter is set before starting, so the sound begins with that value.
        SoundManager.SetEventParameter(this.SoundEvent, param, value);
        this.Play();
    }

    public void SetEventParameter(string param, float value) {
        if (sound == null) {
            return;
        }

        SoundManager.SetEventParameter(this.SoundEvent, param, value);
    }

    public void Play() {
        if (sound == null) {
            return;
        }

        this.IsPlaying = true;
        SoundManager.StartEvent(this.SoundEvent);
        this.SetPosition();
    }

    public void PlaySound(FMODAsset newSound) {
        if (newSound == null) {
            return;
        }

        // The previous sound is stopped before the asset is swapped.
        this.Stop();
        this.sound = newSound;

        if (this.sound == null) {
            return;
        }

        this.IsPlaying = true;
        SoundManager.StartEvent(this.SoundEvent);
        this.SetPosition();
    }

    public void Stop() {
        if (sound == null) {
            return;
        }

        this.IsPlaying = false;
        // Fadeout chooses between letting the event fade out and cutting it off at once.
        SoundManager.StopEvent(this.SoundEvent, this.Fadeout ? STOP_MODE.ALLOWFADEOUT : STOP_MODE.IMMEDIATE);
    }

    void OnDespawned() {
        if (!ApplicationClosing)
            this.Stop();
    }

    private void OnDestroy() {
        this.OnDespawned();
    }
}
