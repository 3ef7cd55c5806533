/*
 * Forwards signals to the MusicPlayer singleton: switching to the editor-chosen in-game track and
 * turning the band and the alert on or off through SetBand and SetAlert. Each receiver makes a
 * single call.
 */
using UnityEngine;

[SerializeInEditor("Music Player")]
public class IngameMusicPlayer : BaseComponent
{
    /// <summary>
    /// Set in the editor and applied only when Change Track is received.
    /// </summary>
    [SerializeInEditor]
    MusicPlayer.IngameTrack track;

    [SignalReceiver("Change Track")]
    public void ChangeTrack()
    {
        ComponentSingleton<MusicPlayer>.Instance.SetIngameTrack(track);
    }

    [SignalReceiver("Start Band")]
    public void StartBand()
    {
        ComponentSingleton<MusicPlayer>.Instance.SetBand(true);
    }

    [SignalReceiver("Stop Band")]
    public void StopBand()
    {
        ComponentSingleton<MusicPlayer>.Instance.SetBand(false);
    }

    [SignalReceiver("Start Alert")]
    public void StartAlert()
    {
        ComponentSingleton<MusicPlayer>.Instance.SetAlert(true);
    }

    [SignalReceiver("Stop Alert")]
    public void StopAlert()
    {
        ComponentSingleton<MusicPlayer>.Instance.SetAlert(false);
    }
}
