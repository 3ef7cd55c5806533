/*
 * Stores an FMOD event path and two flags edited in the level editor, then copies them onto a
 * linked SoundEventPlayer after deserialization. The Play and Stop signals are forwarded to that
 * player. The edit GUI lists only events whose path starts with event:/Environment/. Their names
 * and paths are cached in static lists shared by every instance, so OnOpenGui must run before
 * OnDrawGui to fill them.
 */
using System;
using System.Collections.Generic;


[SerializeInEditor("Environment Sound Player", true)]
public class EnvironmentSoundPlayer : BaseComponent, IDeserializable {
    [UnityEngine.SerializeField]
    [SerializeInEditor]
    private bool playAutomaticaly = true;

    [UnityEngine.SerializeField]
    [SerializeInEditor]
    private bool fadeout = true;

    [UnityEngine.SerializeField]
    [SerializeInEditor("Sound")]
    private string soundPath;

    [UnityEngine.SerializeField]
    private SoundEventPlayer player;

    [SignalReceiver]
    public void Play() {
        player.Play();
    }

    [SignalReceiver]
    public void Stop() {
        player.Stop();
    }

    private static List<string> soundPaths;
    private static List<string> soundNames;

    public void OnDeserialized() {
        // A path missing from the index leaves the player with no sound, and its Play and Stop
        // then return without doing anything.
        player.Sound = FmodAssetIndex.PathIndex.ContainsKey(soundPath) ? FmodAssetIndex.PathIndex[soundPath] : null;
        player.PlayAutomaticaly = this.playAutomaticaly;
        player.Fadeout = this.fadeout;
    }

    public void OnGameObjectDeserialized() {
    }

    #region Edition Methods

    public void OnOpenGui() {
        if (soundNames == null) {
            soundNames = new List<string>();
            soundPaths = new List<string>();
            foreach (FMODAsset sound in FmodAssetIndex.Index.Values) {
                if (sound.path.StartsWith("event:/Environment/")) {
                    soundPaths.Add(sound.path);
                    soundNames.Add(sound.name);
                }
            }
        }
    }

    public bool OnDrawGui(UnityEngine.Rect area, String title) {
        // An empty path selects the first listed sound. soundPaths and soundNames are filled in
        // the same order, so the index chosen from the names maps back to the matching path.
        int selectedSound = soundPath.IsNullOrEmpty() ? 0 : soundPaths.IndexOf(soundPath);

        selectedSound = UiHelper.StaticListMenu(soundNames, selectedSound, "Sound", this.GetInstanceID() + ".sounds");

        soundPath = soundPaths[selectedSound];

        playAutomaticaly = UiHelper.DrawBoolField(playAutomaticaly, "Play Automaticaly");

        fadeout = UiHelper.DrawBoolField(fadeout, "Fadeout");

        return false;
    }

    public void OnCloseGui() {
    }

    #endregion
}
