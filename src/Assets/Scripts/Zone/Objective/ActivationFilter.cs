/*
 * Gates a signal: Filter forwards to OnFiltered only while IsActive is false, so activating the
 * filter blocks the signal. The activation receivers only set IsActive, whose starting value comes
 * from editor serialization.
 */
using UnityEngine;
using C5;

[SerializeInEditor("Activation Filter", true, true)]
public sealed class ActivationFilter : BaseComponent, IActivable
{
    [HideInInspector][SerializeInEditor]
    public Framework.Events.SignalSender OnFiltered;

    [SerializeInEditor]
    public bool IsActive { get; private set; }

    [SignalReceiver]
    public void Filter()
    {
        if(!IsActive)
            OnFiltered.Send();
    }

    [SignalReceiver]
    public void SetActive()
    {
        SetActive(true);
    }

    [SignalReceiver]
    public void SetInactive()
    {
        SetActive(false);
    }

    [SignalReceiver]
    public void ToggleActivation()
    {
        SetActive(!IsActive);
    }

    public void SetActive(bool state)
    {
        IsActive = state;
    }
}
