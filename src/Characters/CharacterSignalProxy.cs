/*
 * Component exposing three signal senders, for alerted, scared and screamed, each fired by its
 * matching Send method; the senders are editor-serialized but hidden in the inspector.
 */
using Framework.Events;
using UnityEngine;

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
