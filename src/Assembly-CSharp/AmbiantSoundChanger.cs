/// <summary>
/// Relays editor signals to the shared AmbiantSoundPlayer. ChangeSound applies this component's
/// AmbiantTrack, and the other receivers switch the talk and vortex layers of the same ambience
/// event.
/// </summary>
[SerializeInEditor("Ambiant Sound Changer", true)]
public class AmbiantSoundChanger : BaseComponent {
    [UnityEngine.SerializeField, SerializeInEditor]
    public AmbiantSoundPlayer.IngameTrack AmbiantTrack { get; set; }

    [SignalReceiver]
    public void ChangeSound() {
        // Track must be assigned before Play, because Play only forwards the current Track value
        // as a parameter.
        AmbiantSoundPlayer.Instance.Track = AmbiantTrack;
        AmbiantSoundPlayer.Instance.Play();
    }

    [SignalReceiver]
    public void StartTalk() {
        AmbiantSoundPlayer.Instance.SetTalk(true);
    }

    [SignalReceiver]
    public void StopTalk() {
        AmbiantSoundPlayer.Instance.SetTalk(false);
    }

    [SignalReceiver]
    public void EnableVortex() {
        AmbiantSoundPlayer.Instance.EnableVortex();
    }
    
    [SignalReceiver]
    public void FadeVorteOut() {
        AmbiantSoundPlayer.Instance.FadeVortexOut();
    }
}
