/*
 * Exposes PlayEvent so an animation event or other caller can fire the inspector-configured
 * UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;

public class AnimationEventPlayer : BaseComponent
{
    [SerializeField]
    private UnityEvent onEventPlay;

    public void PlayEvent()
    {
        onEventPlay.Invoke();
    }
}
