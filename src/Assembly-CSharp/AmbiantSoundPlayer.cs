/// <summary>
/// Drives one looping FMOD ambience event through named parameters. The integer value of Track
/// picks the ambience, and TalkStop and VortexFade switch layers. The event handle sits in a static
/// field, so every instance shares it. OnCreate starts the event with TalkStop and VortexFade at 0.
/// Start then takes the level's track, or None without LevelSettings, and plays it.
/// </summary>
public class AmbiantSoundPlayer : ComponentSingleton<AmbiantSoundPlayer> {
    public enum IngameTrack {
        None,
        City,
        Underground,
        Office,
        Hospital,
        Laboratory,
        Complex,
        Subway,
        Skyscraper,
        Cemetery,
        Mine,
        Settlement,
        Sawmill,
        EndCutscene,
        Train,
        NasaStation,
        Spaceship,
        Moon,
        MoonStation,
        MonolithBoss,
        Vortex,
        ChezRoger,
    }

    private static FMOD.Studio.EventInstance ambiantControlEvent;

    public IngameTrack Track;

    [UnityEngine.SerializeField] private IngameTrack ingameTrack;

    private FMOD.Studio.EventInstance AmbiantControlEvent {
        get {
            // A new instance is fetched whenever the stored handle is invalid, as before first
            // use.
            if (ambiantControlEvent.isValid() == false) {
                return ambiantControlEvent = SoundManager.GetEvent("event:/Amb/Amb");
            }
            else {
                return ambiantControlEvent;
            }
        }
    }

    protected override void OnCreate() {
        SoundManager.StartEvent(AmbiantControlEvent);

        this.SetTalk(true);

        this.EnableVortex();
    }

    public void OnDestroy() {
        if (!ApplicationClosing)
            SoundManager.StopEvent(AmbiantControlEvent, FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    public void Start() {
        this.Track = ComponentSingleton<LevelSettings>.HasInstance() ? ComponentSingleton<LevelSettings>.Instance.AmbiantTrack : IngameTrack.None;
        this.Play();
    }

    public void Play() {
        // The enum's integer value is sent as a float, so Hospital sends 4f. Reordering the enum
        // changes which ambience plays.
        SoundManager.SetEventParameter(AmbiantControlEvent, "AmbSelect", (float) this.Track);
    }

    public void SetTalk(bool state) {
        SoundManager.SetEventParameter(AmbiantControlEvent, "TalkStop", state ? 0f : 1f);
    }

    public void EnableVortex()
    {
        SoundManager.SetEventParameter(AmbiantControlEvent, "VortexFade", 0f);
    }

    public void FadeVortexOut()
    {
        SoundManager.SetEventParameter(AmbiantControlEvent, "VortexFade", 1f);
    }
}
