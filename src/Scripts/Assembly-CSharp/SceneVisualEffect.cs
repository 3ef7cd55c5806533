/*
 * Shows or hides a scene effect by switching its renderer parent object. It also plays or stops an
 * optional Animator, particle system and tk2d sprite animator, firing UnityEvents. Visibility
 * (IsActive) and playback (isPlaying) are separate flags. After the game object is deserialized
 * outside edit mode, the saved visibility is applied and, if Play On Start is set, activation
 * plays. Activate and Deactivate return early when already in the requested state, so their events
 * fire once per change.
 */
using UnityEngine;
using UnityEngine.Events;

// ReSharper disable once CheckNamespace
[SerializeInEditor(
    "Scene Visual Effect",
    true, false, false)]
public class SceneVisualEffect : PropBehaviour, IDeserializable, IActivable
{
    [System.Serializable]
    protected class Events
    {
        public UnityEvent OnActivate;
        public UnityEvent OnDeactivate;
    }

    [SerializeInEditor(
        "Is Visible"
    )]
    public bool IsActive
    {
        get { return isActive; }
        private set { isActive = value; }
    }

    private bool isActive = true;

    [SerializeField]
    private Events events;

    private bool isPlaying;

    [SerializeInEditor(
        "Play On Start"
    )]
    private bool playOnStart;

    public GameObject rendererParent;

    public Animator Animation;

    public ParticleSystem ParticleSystem;

    public tk2dSpriteAnimator Tk2dAnimator;

    public void OnDeserialized()
    {
    }

    /// <summary>
    /// In edit mode nothing is applied, so the renderer keeps its state and nothing starts playing.
    /// </summary>
    new public void OnGameObjectDeserialized()
    {
        if (Execution.SceneMode == Execution.Mode.Edition)
        {
            return;
        }

        // isPlaying is cleared first so that the Activate call below is not skipped.
        isPlaying = false;
        SetActive(IsActive);

        if (playOnStart)
        {
            Activate();
        }
    }

    public void SetActive(bool state)
    {
        IsActive = state;
        // Visibility switches the whole renderer parent object, not this component's own game
        // object.
        rendererParent.SetActive(state);
    }

    [SignalReceiver("Set Visible")]
    public void SetActive()
    {
        SetActive(true);
    }

    [SignalReceiver("Set Invisible")]
    public void SetInactive()
    {
        SetActive(false);
    }

    [SignalReceiver("Toggle Visibility")]
    public void ToggleActivation()
    {
        SetActive(!IsActive);
    }

    [SignalReceiver("Play Activation")]
    public void Activate()
    {
        if (isPlaying)
        {
            return;
        }

        isPlaying = true;
        // Each playback target is optional, and only the assigned ones are driven.
        if (Animation != null)
        {
            // A CrossFade with zero duration switches to the Activate state at once.
            Animation.CrossFade("Activate", 0f);
        }

        if (ParticleSystem != null)
        {
            ParticleSystem.Play();
        }

        if (Tk2dAnimator != null)
        {
            Tk2dAnimator.Play();
        }

        // Listeners run after the assigned playback components have started.
        events.OnActivate.Invoke();
    }

    [SignalReceiver("Play Deactivation")]
    public void Deactivate()
    {
        if (!isPlaying)
        {
            return;
        }

        isPlaying = false;
        if (Animation != null)
        {
            Animation.CrossFade("Deactivate", 0f);
        }

        if (ParticleSystem != null)
        {
            ParticleSystem.Stop();
        }

        if (Tk2dAnimator != null)
        {
            Tk2dAnimator.Stop();
        }

        events.OnDeactivate.Invoke();
    }

    [SignalReceiver("Toggle Play Activation")]
    public void TogglePlayActivation()
    {
        // Uses isPlaying to pick the opposite of the current playback state.
        if (isPlaying)
        {
            Deactivate();
        }
        else
        {
            Activate();
        }
    }
}
