/*
 * Sends On Game Start once, at the end of the first frame in which the time scale is above zero,
 * so it waits while the scene starts paused.
 */
using System.Collections;
using Framework.Events;
using UnityEngine;

[SerializeInEditor("Start Trigger", true, true, false)]
public class StartTrigger : BaseComponent
{
    [HideInInspector]
    [SerializeInEditor]
    public SignalSender OnGameStart;

    public IEnumerator Start()
    {
        yield return Wait.ForEndOfFrame;

        while (Time.timeScale <= 0)
        {
            yield return Wait.ForEndOfFrame;
        }

        OnGameStart.Send();
    }
}
