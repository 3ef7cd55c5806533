/*
 * Routes tk2d sprite animation callbacks to actions registered by frame event name or by clip,
 * with an Enabled switch that silences everything except forced registrations. Registration fills
 * dictionaries keyed by event name or clip. Activate installs the constructor's delegates as the
 * animator's trigger and completion callbacks, and TriggerEventHandler and EndEventHandler are the
 * lookup-and-invoke methods whose signatures match those callbacks. Before trigger actions run,
 * the frame's int, float and sound values are copied into properties the actions can read.
 */
using System.Collections.Generic;

public class AnimationEventHandler
{
    public delegate void EventAction(tk2dSpriteAnimationFrame frame);

    /// <summary>
    /// One action per clip; registering the same clip again replaces the earlier action.
    /// </summary>
    private readonly Dictionary<tk2dSpriteAnimationClip, System.Action> endEvents =
        new Dictionary<tk2dSpriteAnimationClip, System.Action>();

    /// <summary>
    /// Clips and names in the force sets still fire while Enabled is false; nothing here removes
    /// entries from them.
    /// </summary>
    private readonly HashSet<tk2dSpriteAnimationClip> forceEndEvents = new HashSet<tk2dSpriteAnimationClip>();
    private readonly System.Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> endEventHandler;

    private readonly tk2dSpriteAnimator animator;

    private readonly System.Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> triggerEventHandler;
    /// <summary>
    /// Plain and frame-taking trigger actions are stored apart, so one event name can hold one of
    /// each; when both exist, both run, plain first.
    /// </summary>
    private readonly Dictionary<string, System.Action> triggerEvents = new Dictionary<string, System.Action>();

    private readonly Dictionary<string, EventAction> triggerEventsParams =
        new Dictionary<string, EventAction>();

    private readonly HashSet<string> forceTriggerEvents = new HashSet<string>();
    /// <summary>
    /// Values of the last dispatched frame; they stay until the next enabled or forced trigger
    /// overwrites them.
    /// </summary>
    public int EventInt { get; private set; }
    public float EventFloat { get; private set; }
    public FMODAsset EventSound { get; private set; }

    public bool Enabled = true;

    public AnimationEventHandler(SpriteAnimator spriteAnimator,
        System.Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> triggerEventHandler,
        System.Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> endEventHandler)
    {
        animator = spriteAnimator.Animator;
        this.triggerEventHandler = triggerEventHandler;
        this.endEventHandler = endEventHandler;
    }

    public void Activate()
    {
        // Plain assignment, so any callbacks the animator already had are replaced.
        animator.AnimationEventTriggered = triggerEventHandler;
        animator.AnimationCompleted = endEventHandler;
    }

    public void TriggerEventHandler(tk2dSpriteAnimator spriteAnimator, tk2dSpriteAnimationClip clip, int frameNum)
    {
        tk2dSpriteAnimationFrame frame;
        // Frames GetFrame can't resolve and frames with no event name are ignored; while disabled,
        // only forced names get through.
        if (!clip.GetFrame(frameNum, out frame))
        {
            return;
        }
        var eventInfo = frame.eventInfo;
        if (eventInfo.IsNullOrEmpty())
        {
            return;
        }
        if (!Enabled && !forceTriggerEvents.Contains(eventInfo))
        {
            return;
        }
        EventInt = frame.eventInt;
        EventFloat = frame.eventFloat;
        // Null when the frame's sound asset is not an FMODAsset.
        EventSound = frame.soundAsset as FMODAsset;
        if (triggerEvents.ContainsKey(eventInfo))
        {
            triggerEvents[eventInfo]?.Invoke();
        }
        if (triggerEventsParams.ContainsKey(eventInfo))
        {
            triggerEventsParams[eventInfo]?.Invoke(frame);
        }
    }

    public void EndEventHandler(tk2dSpriteAnimator spriteAnimator, tk2dSpriteAnimationClip clip)
    {
        if (!endEvents.ContainsKey(clip))
        {
            return;
        }
        // While disabled, end actions still run for forced clips.
        if (!Enabled && !forceEndEvents.Contains(clip))
        {
            return;
        }
        endEvents[clip]?.Invoke();
    }

    /// <summary>
    /// A null settings object or action registers nothing. Empty clip names are skipped, and each
    /// remaining name is looked up on this animator; if the lookup returns null the clip overload
    /// ignores it.
    /// </summary>
    public void RegisterEndEvent(AnimationSettings animSetting, System.Action action, bool forcePlay = false)
    {
        if (animSetting == null || action == null)
        {
            return;
        }
        for (var i = 0; i < animSetting.Clips.Length; i++)
        {
            var animName = animSetting.Clips[i];
            if (animName.IsNullOrEmpty())
            {
                continue;
            }
            var animationClip = animator.GetClipByName(animName);
            RegisterEndEvent(animationClip, action, forcePlay);
        }
    }

    public void RegisterEndEvent(string animName, System.Action action, bool forcePlay = false)
    {
        if (animName.IsNullOrEmpty() || action == null)
        {
            return;
        }
        var animationClip = animator.GetClipByName(animName);
        RegisterEndEvent(animationClip, action, forcePlay);
    }

    public void RegisterEndEvent(AnimationSettings[] animSettings, System.Action action, bool forcePlay = false)
    {
        for (var i = 0; i < animSettings.Length; i++)
        {
            RegisterEndEvent(animSettings[i], action, forcePlay);
        }
    }

    public void RegisterEndEvent(string[] animNames, System.Action action, bool forcePlay = false)
    {
        for (var i = 0; i < animNames.Length; i++)
        {
            RegisterEndEvent(animNames[i], action, forcePlay);
        }
    }

    public void RegisterEndEvent(tk2dSpriteAnimationClip clip, System.Action action, bool forcePlay = false)
    {
        if (clip == null || action == null)
        {
            return;
        }
        endEvents[clip] = action;
        // The force flag only ever adds: registering the same clip again with forcePlay false
        // leaves it forced.
        if (forcePlay && !forceEndEvents.Contains(clip))
        {
            forceEndEvents.Add(clip);
        }
    }

    public void RegisterEndEvent(tk2dSpriteAnimationClip[] clips, System.Action action, bool forcePlay = false)
    {
        for (var i = 0; i < clips.Length; i++)
        {
            RegisterEndEvent(clips[i], action, forcePlay);
        }
    }

    public void RegisterTriggerEvent(string triggerName, System.Action action, bool forcePlay = false)
    {
        if (triggerName.IsNullOrEmpty() || action == null)
        {
            return;
        }
        triggerEvents[triggerName] = action;
        if (forcePlay && !forceTriggerEvents.Contains(triggerName))
        {
            forceTriggerEvents.Add(triggerName);
        }
    }

    public void RegisterTriggerEvent(string[] triggerNames, System.Action action, bool forcePlay = false)
    {
        for (var i = 0; i < triggerNames.Length; i++)
        {
            RegisterTriggerEvent(triggerNames[i], action, forcePlay);
        }
    }

    public void RegisterTriggerEvent(string triggerName, EventAction action, bool forcePlay = false)
    {
        if (triggerName.IsNullOrEmpty() || action == null)
        {
            return;
        }
        triggerEventsParams[triggerName] = action;
        if (forcePlay && !forceTriggerEvents.Contains(triggerName))
        {
            forceTriggerEvents.Add(triggerName);
        }
    }

    public void RegisterTriggerEvent(string[] triggerNames, EventAction action, bool forcePlay = false)
    {
        for (var i = 0; i < triggerNames.Length; i++)
        {
            RegisterTriggerEvent(triggerNames[i], action, forcePlay);
        }
    }

    /// <summary>
    /// Removes only clip end actions; forced clips stay in forceEndEvents.
    /// </summary>
    public void ClearEndEvents()
    {
        endEvents.Clear();
    }

    /// <summary>
    /// Clears only the plain trigger actions; frame-taking actions in triggerEventsParams and the
    /// forced names stay registered.
    /// </summary>
    public void ClearTriggerEvents()
    {
        triggerEvents.Clear();
    }
}
