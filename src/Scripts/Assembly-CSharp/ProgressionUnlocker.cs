/*
 * Reads and writes the player's saved progression value, only in play mode. At start it waits
 * until the end of the frame and sends On Unlock if the current progression equals
 * progressionValue. SetProgression overwrites the progression and saves it.
 */
using System.Collections;
using Framework.Events;
using UnityEngine;

[SerializeInEditor("Progression Unlocker", true, true, false)]
public sealed class ProgressionUnlocker : BaseComponent
{
    [SerializeInEditor("Progression Value")]
    [SerializeField]
    private int progressionValue;

    [HideInInspector]
    [SerializeInEditor("On Unlock")]
    public SignalSender OnUnlock;

    private IEnumerator Start()
    {
        if (Execution.SceneMode == Execution.Mode.Play)
        {
            yield return Wait.ForEndOfFrame;

            // Only an exact match unlocks, so a progression above progressionValue does not send
            // On Unlock.
            if (PlayerProgression.Current.Progression == progressionValue)
            {
                OnUnlock.Send();
            }
        }
    }

    [SignalReceiver]
    public void SetProgression()
    {
        if (Execution.SceneMode == Execution.Mode.Play)
        {
            PlayerProgression.Current.Progression = progressionValue;
            PlayerProgression.Save();
        }
    }
}
