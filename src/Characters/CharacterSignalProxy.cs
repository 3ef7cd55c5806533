using Framework.Events;
using UnityEngine;

/// <summary>
/// Sends the signals of a character's reactions (alerted, scared, screamed) to the objects linked in the level.
/// </summary>
[DisallowMultipleComponent]
[SerializeInEditor]
public class CharacterSignalProxy : BaseComponent
{
    [HideInInspector, SerializeInEditor("OnAlerted")]
    public SignalSender OnAlerted = new SignalSender();

    [HideInInspector, SerializeInEditor("OnScared")]
    public SignalSender OnScared = new SignalSender();

    [HideInInspector, SerializeInEditor("OnScreamed")]
    public SignalSender OnScreamed = new SignalSender();

    public void SendAlerted()
    {
        OnAlerted.Send();
    }

    public void SendScared()
    {
        OnScared.Send();
    }

    public void SendScreamed()
    {
        OnScreamed.Send();
    }
}
