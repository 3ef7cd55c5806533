/*
 * Stops or resumes game time through TimeManager when signaled, then sends OnPause or OnUnpause
 * based on the resulting time scale. Nothing happens while GameManager reports the game as paused.
 */
using UnityEngine;
using Framework.Events;

[SerializeInEditor("Time Pause", true, true)]
public sealed class GamePause : BaseComponent
{
    [SerializeInEditor]
    public bool ResetTimeOnUnpause;

    [HideInInspector]
    [SerializeInEditor]
    public SignalSender OnPause;
    [HideInInspector]
    [SerializeInEditor]
    public SignalSender OnUnpause;

    [SignalReceiver]
    public void PauseGame()
    {
        PauseGame(true);
    }

    [SignalReceiver]
    public void UnpauseGame()
    {
        PauseGame(false);
    }

    [SignalReceiver]
    public void ToggleGame()
    {
        // The scale is cast to int, so 0.5 counts as stopped and toggling then resumes time
        // instead of pausing.
        PauseGame((int)Time.timeScale != 0);
    }

    public void PauseGame(bool pause)
    {
        if (!GameManager.Instance.Paused)
        {
            // Resuming either calls ResumeTime or forces a scale of 1, depending on
            // ResetTimeOnUnpause.
            if (pause)
                ComponentSingleton<TimeManager>.Instance.StopTime(true);
            else if (ResetTimeOnUnpause)
                ComponentSingleton<TimeManager>.Instance.ResumeTime();
            else
                ComponentSingleton<TimeManager>.Instance.ForceTimeScale(1);

            if ((int)Time.timeScale == 0)
                OnPause.Send();
            else
                OnUnpause.Send();
        }
    }
}
