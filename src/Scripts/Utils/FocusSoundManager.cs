/*
 * Persists across scene loads and, unless the game may run in the background, pauses all sounds
 * when the window loses focus and unpauses them when it regains focus.
 */
using UnityEngine;

public class FocusSoundManager : ComponentSingleton<FocusSoundManager>
{
	protected override void OnCreate()
    {
        DontDestroyOnLoad();
    }

    public void OnApplicationFocus(bool focus)
    {
        if(!GameSettings.Current.RunInBackground)
        {
            SoundManager.PauseAllSounds(!focus);
        }
    }
}
