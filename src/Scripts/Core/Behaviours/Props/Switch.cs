/*
 * A switch prop that turns on when something enters its trigger and, unless set to stay active,
 * turns off when it leaves, playing the matching clip and sending the OnActivate or OnDeactivate
 * signal. After deserialization, the trigger's layers and tags are rebuilt from the chosen
 * activator type. A separate active flag gates all of this: while inactive, the trigger is
 * disabled and the inactive clip is shown. The isOn flag keeps a repeated on or off request from
 * sending its signal twice.
 */
using Framework.Events;
using UnityEngine;
using UnityEngine.Serialization;

[SerializeInEditor(scriptable : true, fields : true)]
public class Switch : BaseComponent, IActivable, IDeserializable
{
    [SerializeInEditor("Stay Active")]
    [SerializeField]
    private bool stayActive;

    [SerializeInEditor("Activated By")]
    [SerializeField]
    private ActivatorType activatedBy;

    [SerializeField]
    private LayerMask humanLayers;

    [SerializeField]
    private Tag humanTags;

    [SerializeField]
    private LayerMask zombieLayers;

    [SerializeField]
    private Tag zombieTags;

    [SerializeField]
    private LayerMask propsLayers;

    [SerializeField]
    private Trigger trigger;

    [SerializeField]
    private SpriteAnimator animator;

    [SerializeField]
    private tk2dSpriteAnimation Animation;

    [ClipChooser("Animation"), SerializeField]
    private string onAnimation;

    [ClipChooser("Animation"), SerializeField]
    private string offAnimation;

    [ClipChooser("Animation"), SerializeField]
    private string inactiveAnimation;
 
    [SerializeInEditor("OnTurnOn")]
    [HideInInspector]
    public SignalSender OnActivate;

    [SerializeInEditor("OnTurnOff")]
    [HideInInspector]
    public SignalSender OnDeactivate;
    
    private bool isOn;

    private bool isActive = true;

    [SerializeInEditor("Is Active")]
    public bool IsActive
    {
        get
        {
            return isActive;
        }
        private set
        {
            isActive = value;

            // Every assignment replays a clip, so becoming active shows the off clip, which
            // matches isOn being cleared in SetActive.
            animator.ForcePlay(isActive ? offAnimation : inactiveAnimation, false, false);
        }
    }

    #region Internal events
    protected override void OnCreate()
    {
        animator.Library = Animation;
    }

    private void Start()
    {
        // Syncs the trigger with the flag as it stands at Start, which is true unless something
        // changed it earlier.
        trigger.SetActive(isActive);
    }

    public void OnDeserialized()
    {
        // Both filters are cleared first, so the All case builds its masks up from empty and no
        // earlier values survive.
        trigger.Layers = (LayerMask) 0;
        trigger.WithTags = (Tag) 0;

        switch (activatedBy)
        {
            case ActivatorType.Zombies:
                trigger.Layers = zombieLayers;
                trigger.WithTags = zombieTags;
                break;

            case ActivatorType.Humans:
                trigger.Layers = humanLayers;
                trigger.WithTags = humanTags;
                break;

            case ActivatorType.Props:
                trigger.Layers = propsLayers;
                // Props match on layers alone: the tag filter stays cleared and IgnoreWithTags is
                // set, which no other type does.
                trigger.IgnoreWithTags = true;
                break;

            case ActivatorType.All:
                // All merges the zombie and human layers and tags but leaves the props layers out.
                trigger.Layers = trigger.Layers.AddLayerMask(zombieLayers);
                trigger.Layers = trigger.Layers.AddLayerMask(humanLayers);
                trigger.WithTags = trigger.WithTags.Add(zombieTags);
                trigger.WithTags = trigger.WithTags.Add(humanTags);
                break;
        }
    }

    public void OnGameObjectDeserialized() { }
    #endregion

    #region Trigger events
    public void OnEnter()
    {
        if (IsActive)
        {
            SetOn();
        }
    }

    public void OnExit()
    {
        // With stayActive set, leaving the trigger never turns the switch off; only SetOff or
        // deactivation does that.
        if (IsActive && !stayActive)
        {
            SetOff();
        }
    }
    #endregion

    #region Triggers
    public void SetActive(bool active)
    {
        if (IsActive && !active)
        {
            // When deactivated while on, the switch sends OnDeactivate before it becomes inactive,
            // so listeners see it turn off first.
            if (isOn)
            {
                isOn = false;
                OnDeactivate.Send();
            }

            IsActive = false;

            trigger.SetActive(false);
        }
        else if (!IsActive & active)
        {
            // isOn is cleared before the setter plays the off clip, so the next entry turns the
            // switch on and signals again.
            isOn = false;
            IsActive = true;

            trigger.SetActive(true);
        }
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

    [SignalReceiver]
    public void SetOn()
    {
        // This guard makes repeated calls no-ops. As a signal receiver, SetOn does not check
        // IsActive; only OnEnter does.
        if (!isOn)
        {
            isOn = true;

            animator.ForcePlay(onAnimation, false, false);

            OnActivate.Send();
        }
    }

    [SignalReceiver]
    public void SetOff()
    {
        if (isOn)
        {
            isOn = false;

            animator.ForcePlay(offAnimation, false, false);

            OnDeactivate.Send();
        }
    }
    #endregion

    private enum ActivatorType
    {
        Zombies,
        Humans,
        Props,
        All
    }
}
