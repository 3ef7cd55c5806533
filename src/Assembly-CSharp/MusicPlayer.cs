/*
 * Controls one shared FMOD music event, event:/Music/MusicControl, purely through parameters.
 * MusicState selects menu, ingame, result or loading music, MusicLevel carries the IngameTrack
 * value, and flags such as alert, TimeDrift and BandStop switch layers. The event handle and the
 * started flag are static, so the event is started once across scenes until ForceStop clears the
 * flag. PlayMusic starts the event if needed. After the optional delay, Play then picks either the
 * serialized state and track or the current level's music. Time-scale changes drive the TimeDrift
 * flag.
 */
using DG.Tweening;
using FMOD.Studio;


public class MusicPlayer : ComponentSingleton<MusicPlayer> {
    public enum MusicState {
        Menu,
        Ingame,
        Result,
        Loading
    }

    public enum IngameTrack {
        NoMusic,
        MovieNightTerror,
        JunkieTown,
        DeathLab,
        DeadHeist,
        Underground,
        HideoutAssault,
        Cemetery,
        HardRain,
        FastAndRavenous,
        StreetOfRage,
        MeatNightClub,
        Survival,
        BrainDead,
        Gertrude,
        FinalBoss,
        Elevator,
        Terminator,
        PitchBlack,
        NoWayOut,
        FinalCutscene,
        EndCredits,
        BoneOfTheDead,
        MoonCave,
        MoonBattle,
        MoonStation,
        MonolithTrip,
        ChezRoger,
    }

    [UnityEngine.SerializeField]
    private bool playAutomaticaly = true;

    [UnityEngine.SerializeField]
    private MusicState musicState;

    [UnityEngine.SerializeField]
    private IngameTrack ingameTrack;

    [UnityEngine.SerializeField]
    private float delay;

    [UnityEngine.SerializeField]
    private bool overrideLevelTrack;

    private static EventInstance musicControlEvent;
    /// <summary>
    /// Set once the event has been started. It is static so that a new MusicPlayer does not start
    /// the event again.
    /// </summary>
    private static bool init;

    private EventInstance MusicControlEvent {
        get {
            if (musicControlEvent.isValid() == false) {
                return musicControlEvent = SoundManager.GetEvent("event:/Music/MusicControl");
            }
            else {
                return musicControlEvent;
            }
        }
    }

    public MusicState State {
        get {
            return this.musicState;
        }
        set {
            this.musicState = value;
        }
    }

    public bool OverrideLevelTrack {
        get {
            return this.overrideLevelTrack;
        }
        set {
            this.overrideLevelTrack = value;
        }
    }

    protected override void OnCreate() {
        GameSettings.LoadIfNeeded();

        if (playAutomaticaly) {
            PlayMusic();
        }

        TimeManager.OnTimescaleChanged += this.OnTimeChanged;
    }

    private void OnDestroy() {
        TimeManager.OnTimescaleChanged -= this.OnTimeChanged;
    }

    private void OnTimeChanged(float previousTime, float currentTime) {
        // Drift is on when time is nearly frozen or sped up. A scale of 0.005 or 1.5 sends 1,
        // while 0.5 or 1 sends 0.
        SetTimeDrift(currentTime <= 0.01f || currentTime > 1f);
    }

    public void SetAlert(bool state) {
        SoundManager.SetEventParameter(MusicControlEvent, "alert", state ? 1 : 0);
    }

    public void SetBrainBeat(int beatSpeed) {
        SoundManager.SetEventParameter(MusicControlEvent, "BrainBeatSpeed", beatSpeed);
    }

    public void SetBossDeath(bool kill) {
        SoundManager.SetEventParameter(MusicControlEvent, "BossKilled", kill ? 1 : 0);
    }

    public void SetTimeDrift(bool timeDrift) {
        SoundManager.SetEventParameter(MusicControlEvent, "TimeDrift", timeDrift ? 1 : 0);
    }

    public void SetEndCredits(bool state) {
        SoundManager.SetEventParameter(MusicControlEvent, "DirectorMutationEnd", state ? 1 : 0);
    }

    public void SetBand(bool state) {
        // Inverted: true sends 0 to BandStop and false sends 1.
        SoundManager.SetEventParameter(MusicControlEvent, "BandStop", state ? 0 : 1);
    }

    public void PlayMusic() {
        if (!init) {
            SoundManager.StartEvent(MusicControlEvent);
            init = true;
        }

        // A positive delay defers only the parameter changes, because the event itself is already
        // started above.
        if (this.delay > 0f) {
            Timer.DelayedCall(delay, Play);
        }
        else {
            Play();
        }
    }

    public void StopMusic() {
        // Stopping is expressed as the Ingame state with NoMusic, which sends 0 to MusicLevel,
        // while the event keeps running.
        musicState = MusicState.Ingame;
        ingameTrack = IngameTrack.NoMusic;
        SoundManager.SetEventParameter(MusicControlEvent, "MusicState", (float) this.musicState);
        this.SetIngameTrack(this.ingameTrack);
    }

    public void ForceStop() {
        // Clearing init lets the next PlayMusic start the event again.
        init = false;
        SoundManager.StopEvent(MusicControlEvent, STOP_MODE.ALLOWFADEOUT);
    }

    public void FadeIn() {
        var volume = 0f;
        var finalVolume = 0f;
        // The volume starts at 0 and is tweened to the saved music volume over 0.1 seconds. The
        // getter reads the current volume back from the event at each step.
        MusicControlEvent.setVolume(volume);
        DOTween.To(() => {
                MusicControlEvent.getVolume(ref volume, ref finalVolume);
                return volume;
            }, f => MusicControlEvent.setVolume(f),
            GameSettings.Current.MusicVolume, 0.1f);
    }

    private void Play() {
        // The serialized state and track apply when overriding or when no LevelSettings exists.
        // Otherwise state 1 (Ingame) and the level's MusicTrack are sent.
        if (overrideLevelTrack || !ComponentSingleton<LevelSettings>.HasInstance()) {
            SoundManager.SetEventParameter(MusicControlEvent, "MusicState", (float) this.musicState);

            if (this.musicState == MusicState.Ingame) {
                this.SetIngameTrack(this.ingameTrack);
            }
        }
        else {
            SoundManager.SetEventParameter(MusicControlEvent, "MusicState", 1);
            this.SetIngameTrack(ComponentSingleton<LevelSettings>.Instance.MusicTrack);
        }
    }

    public void SetIngameTrack(IngameTrack track) {
        SoundManager.SetEventParameter(MusicControlEvent, "MusicLevel", (float) track);
    }
}
