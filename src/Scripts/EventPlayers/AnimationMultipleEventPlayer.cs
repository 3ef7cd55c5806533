/*
 * Fires one of several inspector-configured UnityEvents chosen by index; an out-of-range index
 * throws.
 */
using UnityEngine;
using UnityEngine.Events;

public class AnimationMultipleEventPlayer : BaseComponent
{
    [SerializeField]
    private UnityEvent[] onEventPlay;

    public void PlayEvent(int index)
    {
        onEventPlay[index].Invoke();
    }
}
