/*
 * Plays one configured FMOD asset through SoundManager, at this object's position or a given one,
 * optionally after a delay. When set to play automatically it plays once on awake or on receiving
 * OnSpawned. The played flag, cleared by OnDespawned, stops it from repeating within one spawn.
 */
using UnityEngine;

public class SoundPlayer : BaseComponent
{
    [SerializeField]
    private bool playAutomaticaly = false;

    [SerializeField]
    private FMODAsset sound = null;

    [SerializeField]
    private float delay = 0f;

    private bool played = false;

    public FMODAsset Sound
    {
        get => sound;
        set => sound = value;
    }

    protected override void OnAwake()
    {
        Initialize();
    }

    private void OnSpawned()
    {
        Initialize();
    }

    private void OnDespawned()
    {
        played = false;
    }

    private void Initialize()
    {
        // Because of the played flag, OnAwake followed by OnSpawned produces only one play.
        if (playAutomaticaly && !played)
        {
            Play();
            played = true;
        }
    }

    public void PlayWithParam(string param, float value)
    {
        PlayWithParam(transform.position, param, value);
    }

    public void Play()
    {
        PlayFromPosition(transform.position);
    }

    /// <summary>
    /// Plays the given asset at once, ignoring both the configured sound and the delay.
    /// </summary>
    public void PlayOneShotSound(FMODAsset soundAsset)
    {
        SoundManager.PlayOneShot(soundAsset, transform.position);
    }

    public void PlayFromPosition(Vector3 position)
    {
        if (sound == null)
        {
            return;
        }

        if (delay > 0)
        {
            SoundManager.PlayOneShotDelayed(sound, delay, position);
            return;
        }

        SoundManager.PlayOneShot(sound, position);
    }

    public void PlayWithParam(Vector3 position, string param, float value)
    {
        if (sound == null)
        {
            return;
        }

        if (delay > 0)
        {
            // Volume is fixed at 1 for both the delayed and the immediate path.
            SoundManager.PlayOneShotDelayed(sound, delay, position, 1f, param, value);
            return;
        }

        SoundManager.PlayOneShot(sound, position, 1f, param, value);
    }
}
