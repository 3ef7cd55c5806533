/*
 * On a signal, asks the mutation selector to lock the configured mutation, which is Overlord
 * unless set otherwise.
 */
using UnityEngine;

[SerializeInEditor("Mutatio Locker", true, false, false)]
public sealed class MutationLocker : BaseComponent
{
    [SerializeInEditor]
    [SerializeField]
    private MutationType mutation = MutationType.Overlord;

    [SignalReceiver]
    public void LockMutation()
    {
        MutationSelector.Instance.LockMutation(mutation);
    }
}
