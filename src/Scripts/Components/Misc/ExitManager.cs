/*
 * On start, saves game settings, stops the music, waits half a second, then quits the application.
 */
using System.Collections;
using UnityEngine;

public class ExitManager : BaseComponent
{
    IEnumerator Start()
    {
        GameSettings.Save(false, false);
        MusicPlayer.Instance.StopMusic();
        yield return new WaitForSeconds(0.5f);
        Application.Quit();
    }
}
