/// Class which manages the game's sound
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using FMOD.Studio;
using UnityEngine;
using STOP_MODE=FMOD.Studio.STOP_MODE;

/// <summary>
/// Class which manages the game's sound
/// </summary>
public class GameSoundManager : ComponentSingleton<GameSoundManager>
{
    #region ambients
    /// <summary>
    /// Gets a FMOD.Studio.EventInstance to chain future modifications.
    /// </summary>
    private EventInstance RainAmbientEvent { get { return rainAmbientEvent.isValid() ? rainAmbientEvent : rainAmbientEvent = SoundManager.GetEvent("event:/Amb/Amb_Rain"); } }
    /// <summary>
    /// Gets a FMOD.Studio.EventInstance to chain future modifications.
    /// </summary>
    private EventInstance FireAmbientEvent { get { return fireAmbientEvent.isValid() ? fireAmbientEvent : fireAmbientEvent = SoundManager.GetEvent("event:/Environment/Env_Fire"); } }
    /// <summary>
    /// Gets a FMOD.Studio.EventInstance to chain future modifications.
    /// </summary>
    private EventInstance DoubleSpeedEvent { get { return doubleSpeedEvent.isValid() ? doubleSpeedEvent : doubleSpeedEvent = SoundManager.GetEvent("event:/Menu/Speed_Double_SnapShot"); } }
    /// <summary>
    /// Gets a FMOD.Studio.EventInstance to chain future modifications.
    /// </summary>
    private EventInstance PauseSpeedEvent { get { return pauseSpeedEvent.isValid() ? pauseSpeedEvent : pauseSpeedEvent = SoundManager.GetEvent("event:/Menu/PauseMenu_Snapshot"); } }
    /// <summary>
    /// Gets a FMOD.Studio.EventInstance to chain future modifications.
    /// </summary>
    private EventInstance ZombiesAmbientEvent { get { return zombiesAmbientEvent.isValid() ? zombiesAmbientEvent : zombiesAmbientEvent = SoundManager.GetEvent("event:/Zombies/Zombies_random_Amb_Loop"); } }
    /// <summary>
    /// Gets a FMOD.Studio.EventInstance to chain future modifications.
    /// </summary>
    private EventInstance ZoomVolumeEvent { get { return zoomVolumeEvent.isValid() ? zoomVolumeEvent : zoomVolumeEvent = SoundManager.GetEvent("event:/Menu/Zoom"); } }
    /// <summary>
    /// Gets a FMOD.Studio.EventInstance to chain future modifications.
    /// </summary>
    private EventInstance PauseMenuMusicEvent { get { return pauseMenuMusicEvent.isValid() ? pauseMenuMusicEvent : pauseMenuMusicEvent = SoundManager.GetEvent("event:/Music/Menu_IngamePause_Music"); } }


    /// <summary>
    /// Each property fills its field on first use and asks SoundManager for a fresh instance
    /// whenever the stored one is no longer valid.
    /// </summary>
    private EventInstance rainAmbientEvent;
    private EventInstance fireAmbientEvent;
    private EventInstance doubleSpeedEvent;
    private EventInstance pauseSpeedEvent;
    private EventInstance zombiesAmbientEvent;
    private EventInstance zoomVolumeEvent;
    private EventInstance pauseMenuMusicEvent;
    #endregion

    private bool paused;
    private int visibleZombieCount;
    private bool sfxEnabled;
    private bool allowTimeSounds = true;

    protected override void OnCreate()
    {
        // The manager survives scene loads, so these handlers are added once here and removed in
        // OnDestroy.
        DontDestroyOnLoad();
        GameManager.OnChangePause += OnPause;
        SceneLoader.OnSceneLoaded += OnSceneLoaded;
        SceneLoader.OnLoadScene += OnLoadScene;
        MutationSelector.OnGainDna += UpdateDnaGainSound;

        // The first scene gets the same setup that later loads receive through
        // SceneLoader.OnSceneLoaded.
        OnSceneLoaded();
    }

    /// <summary>
    /// Called when a scene starts loading.
    /// </summary>
    private void OnLoadScene()
    {
        StopSfx();
        StopAmbientEvents();
        // Music paused by the pause menu is resumed before the next scene. In-game music is
        // force-stopped first so it does not carry over.
        if (paused)
        {
            if (MusicPlayer.Instance.State == MusicPlayer.MusicState.Ingame)
                MusicPlayer.Instance.ForceStop();
            SoundManager.PauseMusic(false);
        }

        SoundManager.StopEvent(PauseMenuMusicEvent);
        MusicPlayer.Instance.SetBossDeath(false);
        // Clearing paused lets WaitForLoadScene restore sfx pitch and volume in the new scene.
        paused = false;
    }

    /// <summary>
    /// Callback called when a new scene is loaded.
    /// </summary>
    private void OnSceneLoaded()
    {
        StartCoroutine(WaitForLoadScene());
    }

    /// <summary>
    /// Waits until the end of the frame, then do additional tasks related to sound.
    /// </summary>
    private IEnumerator WaitForLoadScene()
    {
        yield return Wait.ForEndOfFrame;

        // unpause sfx
        if (!paused)
        {
            SoundManager.SetSfxPitch(1);
            SoundManager.PauseSfx(false);
            SoundManager.SetSfxVolume(GameSettings.Current.SfxVolume);
        }
        StopAmbientEvents();

        // With a GameManager, the zoom event runs and time sounds are allowed again. Without one,
        // zoom and all sfx are stopped.
        if (GameManager.Instance != null)
        {
            SoundManager.StartEvent(ZoomVolumeEvent);
            // when entering a new scene or resuming
            allowTimeSounds = true;
        }
        else
        {
            SoundManager.StopEvent(ZoomVolumeEvent);
            StopSfx();
        }
    }

    /// <summary>
    /// Updates the fire ambient sound.
    /// </summary>
    /// <param name="firePresent"></param>
    public void UpdateFireAmbient(bool firePresent)
    {
        if (firePresent)
            SoundManager.StartEvent(FireAmbientEvent);
        else
            SoundManager.StopEvent(FireAmbientEvent);
    }

    /// <summary>
    /// Adds a zombie to the ambient world sound.
    /// </summary>
    public void AddZombieToAmbient()
    {
        visibleZombieCount = Mathf.Max(0, visibleZombieCount + 1);
        UpdateZombiesAmbient();
    }

    /// <summary>
    /// Enables sfx when changing the time scale.
    /// </summary>
    /// <param name="enable"></param>
    public void EnableSfx(bool enable)
    {
        sfxEnabled = enable;
        // Disabling sets the sfx pitch to 0 and enabling sets it to 1. The volume is left
        // unchanged.
        SoundManager.SetSfxPitch(sfxEnabled ? 1 : 0);
    }

    public void StopSfx()
    {
        // The volume stays at 0 until WaitForLoadScene or OnPause restores it from GameSettings.
        SoundManager.SetSfxVolume(0);
        SoundManager.StopSfxSounds();
    }

    public void SetEffectVolume(float volume)
    {
        SoundManager.SetEventParameter(ZoomVolumeEvent, "Zoom", volume);
    }

    /// <summary>
    /// Removes a zombie from the ambient world sound.
    /// </summary>
    public void RemoveZombieFromAmbient()
    {
        // The count is clamped at 0, so extra removals leave it at 0 instead of going negative.
        visibleZombieCount = Mathf.Max(0, visibleZombieCount - 1);
        UpdateZombiesAmbient();
    }

    /// <summary>
    /// Updates the zombies ambient sound amount.
    /// </summary>
    public void UpdateZombiesAmbient()
    {
        // During quit this returns early, so the property does not fetch a new event instance.
        if (ApplicationClosing)
            return;

        // The loop starts on first use. After that, only the Zombie_Amount parameter changes.
        if (!SoundManager.IsEventPlaying(ZombiesAmbientEvent))
            SoundManager.StartEvent(ZombiesAmbientEvent);

        SoundManager.SetEventParameter(ZombiesAmbientEvent, "Zombie_Amount", visibleZombieCount);
    }

    /// <summary>
    /// Starts rain ambient.
    /// </summary>
    /// <param name="state"></param>
    public void PlayRain(bool state)
    {
        if (state)
            SoundManager.StartEvent(RainAmbientEvent);
        else
            SoundManager.StopEvent(RainAmbientEvent);

    }

    public void UpdateAlert(float value)
    {
    }

    /// <summary>
    /// Updates the DNA gain sound depending on the DNA amount gained.
    /// </summary>
    /// <param name="dna"></param>
    private void UpdateDnaGainSound(int dna, int dnaMax, int prevDna)
    {
        // The DNA regain sound is skipped during cutscenes.
        if (!GameManager.InCutscene())
            SoundManager.PlayOneShot("event:/ADN/ADN_Regain", Vector3.zero);
    }

    /// <summary>
    /// Enables sound associated with time changes.
    /// </summary>
    /// <param name="state"></param>
    public void EnableTimeChangedSound(bool state)
    {
        allowTimeSounds = state;
    }

    /// <summary>
    /// Callback fired when pausing the game.
    /// </summary>
    /// <param name="pause"></param>
    private void OnPause(bool pause)
    {
        paused = pause;
        EnableTimeChangedSound(!paused);
        SoundManager.StopEvent(PauseSpeedEvent);
        SoundManager.StopEvent(DoubleSpeedEvent);
        SoundManager.PauseSfx(paused);
        // While paused, the pitch is 0. On resume it follows the time scale, for example 2 at
        // double speed.
        SoundManager.SetSfxPitch(paused ? 0 : TimeManager.Instance.TimeScale);
        SoundManager.SetSfxVolume(GameSettings.Current.SfxVolume);

        // During the startup pause, the pause music is not started and music is not paused. Sfx
        // are still paused above.
        if (!GameManager.Instance.StartupPause)
        {
            if (paused)
                SoundManager.StartEvent(PauseMenuMusicEvent);
            SoundManager.PauseMusic(paused);
        }
        if (!paused)
        {
            SoundManager.StopEvent(PauseMenuMusicEvent);
            // Both speed snapshots were stopped above. On resume, the one matching the time scale
            // is restarted: below 1 the pause snapshot, above 1 double speed, and at exactly 1
            // neither.
            if (TimeManager.Instance.TimeScale < 1)
                SoundManager.StartEvent(PauseSpeedEvent);
            else if (TimeManager.Instance.TimeScale > 1)
                SoundManager.StartEvent(DoubleSpeedEvent);
        }
    }

    /// <summary>
    /// Plays a sound depending on time scale.
    /// </summary>
    /// <param name="previousTimeScale"></param>
    /// <param name="newTimeScale"></param>
    public void PlayTimeChangedSound(float previousTimeScale, float newTimeScale)
    {
        if (!allowTimeSounds)
            return;

        // Scales are truncated, so 0.5 and 0.9 both become 0 and 1.5 becomes 1. A change that
        // stays within one integer band plays nothing.
        var newTimeScaleInt = (int)newTimeScale;
        var previousTimeScaleInt = (int)previousTimeScale;

        if (newTimeScaleInt == previousTimeScaleInt)
            return;

        // The pitch uses the truncated scale, so any scale below 1 gives pitch 0.
        SoundManager.SetSfxPitch(newTimeScaleInt);
        SoundManager.StopEvent(DoubleSpeedEvent);
        SoundManager.StopEvent(PauseSpeedEvent);

        if (newTimeScaleInt > 1)
        {
            SoundManager.PlayOneShot("event:/Menu/Speed_Double_ON", new Vector3());
            SoundManager.StartEvent(DoubleSpeedEvent);
        }
        else if (newTimeScaleInt == 1)
        {
            // Returning to normal speed plays the exit cue for the mode being left.
            if (previousTimeScaleInt > 1)
                SoundManager.PlayOneShot("event:/Menu/Speed_Double_OFF");
            else if (previousTimeScaleInt < 1)
                SoundManager.PlayOneShot("event:/Menu/PauseMenu_Out");
        }
        else if (newTimeScaleInt < 1)
        {
            if (previousTimeScaleInt > 1)
                SoundManager.PlayOneShot("event:/Menu/Speed_Double_OFF");
            SoundManager.PlayOneShot("event:/Menu/PauseMenu_In");
            SoundManager.StartEvent(PauseSpeedEvent);
        }
    }

    /// <summary>
    /// Stops all ambient events.
    /// </summary>
    public void StopAmbientEvents()
    {
        if (ApplicationClosing)
            return;

        // The count is reset together with the event stop, so the next AddZombieToAmbient starts
        // from 1.
        visibleZombieCount = 0;
        SoundManager.StopEvent(ZombiesAmbientEvent);
        SoundManager.StopEvent(PauseSpeedEvent);
        SoundManager.StopEvent(DoubleSpeedEvent);
    }

    protected void OnDisable()
    {
        if (ApplicationClosing)
            return;
        StopAmbientEvents();
    }

    protected void OnDestroy()
    {
        // During quit the handlers are not removed.
        if (ApplicationClosing)
            return;
        GameManager.OnChangePause -= OnPause;
        SceneLoader.OnSceneLoaded -= OnSceneLoaded;
        SceneLoader.OnLoadScene -= OnLoadScene;
        MutationSelector.OnGainDna -= UpdateDnaGainSound;
    }
}
