/*
 * A patrol waypoint: a node in a doubly linked route that stores a position, a move speed and an
 * ordered list of actions that the patroller plays there. Act is called repeatedly. It starts
 * actions one after another, picks each next one from settings.Play and settings.Loop, and reports
 * Done when none is left. currentAction, currentActionIndex (one past the current action) and
 * currentLoop hold progress until ResetActionState clears them. Section separators in the action
 * list divide it for the section modes and the section jumps.
 */
using UnityEngine;
using C5;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

public sealed class PatrolWaypoint : ITimelineContainer
{
    public enum ActResult
    {
        Acting,
        DelayActing,
        Done,
    }

    [JsonIgnore]
    public Patroller Patroller;

    /// <summary>
    /// Shared by all instances; each constructed waypoint takes the next value as its Id, and that
    /// Id alone decides Equals and GetHashCode.
    /// </summary>
    private static int currentId;

    [JsonProperty("Position")]
    private Vector3 position;

    [JsonProperty]
    private MoveSpeed moveSpeed;

    /// <summary>
    /// Sum of action durations, computed when the waypoint is deserialized.
    /// </summary>
    private float actionsDuration;

    private PatrolAction currentAction;
    private int currentActionIndex;
    private int currentLoop;

    #region Serialized Fields
    [JsonProperty]
    private WaypointSettings settings = new WaypointSettings();

    [JsonProperty]
    private HashedArrayList<PatrolAction> actions = new HashedArrayList<PatrolAction>();

    /// <summary>
    /// Separators found in actions, in list order; rebuilt in OnSerializing and used by
    /// GetMultipleSection to find where sections start.
    /// </summary>
    [JsonProperty]
    private HashedArrayList<PatrolSectionSeparator> sections = new HashedArrayList<PatrolSectionSeparator>();
    #endregion

    #region Properties
    public int Id { get; private set; }

    [JsonIgnore]
    public Vector3 Position
    {
        get { return position; }
        set { position = value; }
    }

    [JsonIgnore]
    public MoveSpeed MoveSpeed
    {
        get { return moveSpeed; }
        set { moveSpeed = value; }
    }

    public PatrolWaypoint NextWaypoint { get; set; }

    public PatrolWaypoint PreviousWaypoint { get; set; }

    [JsonIgnore]
    public HashedArrayList<PatrolAction> Actions
    {
        get { return actions; }
    }

#region ITimelineItem properties implementation
    [JsonIgnore]
    public int TimelineCount
    {
        get { return actions.Count; }
    }

    [JsonIgnore]
    public IEnumerable<ITimelineItem> TimelineItems
    {
        get { return actions.Cast<ITimelineItem>(); }
    }

    [JsonIgnore]
    public string Name { get; set; }

    [JsonIgnore]
    public UnityEngine.Object Parent { get; set; }

    [JsonIgnore]
    public float ActionsDuration
    {
        get { return actionsDuration; }
    }
#endregion
#region ITimelineContainer properties implementation
    public ITimelineSettings Settings { get { return settings; } }
#endregion
#endregion

    #region Constructors
    public PatrolWaypoint()
    {
        Id = currentId++;
        settings.Waypoint = this;
    }
    #endregion

    #region Serialization methods

    [OnDeserialized]
    internal void OnDeserialized(StreamingContext context)
    {
        actionsDuration = actions.Sum(action => action.Duration);
        settings.Waypoint = this;
    }

    [OnSerializing]
    internal void OnSerializing(StreamingContext context)
    {
        sections.Clear();

        for(var i = 0; i < actions.Count; i++)
        {
            var separator = actions[i] as PatrolSectionSeparator;

            if(separator != null)
                sections.Add(separator);
        }
    }

    #endregion

    /// <summary>
    /// Joins the two neighbours to each other; this waypoint's own links are left as they were.
    /// </summary>
    public void Unlink()
    {
        if(NextWaypoint != null)
            NextWaypoint.PreviousWaypoint = PreviousWaypoint;

        if(PreviousWaypoint != null)
            PreviousWaypoint.NextWaypoint = NextWaypoint;
    }

    public ActResult Act(Patroller patroller)
    {
        // A new action is fetched only when there is none yet or the current one's Update reports
        // it finished; otherwise the running action just keeps updating.
        if(currentAction == null || currentAction.Update())
        {
            currentAction = GetNextAction();

            if(currentAction == null)
            {
                return ActResult.Done;
            }

            // Uses IndexOf rather than incrementing, because the looping and section modes may
            // return an action elsewhere in the list.
            currentActionIndex = actions.IndexOf(currentAction) + 1;
            currentAction.Start();

            // Acting when a new action has started and the actions have a positive total duration;
            // DelayActing both while an action runs and when that total is zero.
            if(ActionsDuration > 0)
                return ActResult.Acting;
        }

        return ActResult.DelayActing;
    }

    public void InterrupActing()
    {
        if(currentAction != null)
        {
            currentAction.Interrupt();
            // The next action is chosen but not started here.
            currentAction = GetNextAction();
            currentActionIndex = actions.IndexOf(currentAction) + 1;
        }
    }

    public PatrolAction GetNextAction()
    {
        if(actions.Count <= 0)
            return null;

        switch(settings.Play)
        {
            case WaypointSettings.PlayMode.Once:
                return GetOnce();

            case WaypointSettings.PlayMode.Loop:
                switch(settings.Loop)
                {
                    case WaypointSettings.LoopMode.Manual:
                        return GetLoopManual();

                    case WaypointSettings.LoopMode.Forever:
                        return GetLoopForever();
                }
                break;

            case WaypointSettings.PlayMode.LoopSection:
                return GetLoopSection();

            case WaypointSettings.PlayMode.MultipleSection:
                return GetMultipleSection();
        }

        return null;
    }

    private PatrolAction GetOnce()
    {
        if(!actions.IsIndexValid(currentActionIndex))
            return null;

        return actions[currentActionIndex];
    }

    /// <summary>
    /// LoopCount counts extra passes: with 3 actions and LoopCount 2, indices 0 to 2 play three
    /// times, and on the fourth run past the end currentLoop equals 2 and null ends the waypoint.
    /// Each pass after the first restarts at startIndex.
    /// </summary>
    private PatrolAction GetLoopManual(int startIndex = 0)
    {
        var action = GetOnce();

        if(action == null)
        {
            if(currentLoop == settings.LoopCount)
                return null;

            currentActionIndex = startIndex;
            currentLoop++;
            action = GetOnce();
        }

        return action;
    }

    /// <summary>
    /// Running past the end jumps back to startIndex, so this returns null only when startIndex is
    /// not a valid index.
    /// </summary>
    private PatrolAction GetLoopForever(int startIndex = 0)
    {
        var action = GetOnce();
        if(action == null)
        {
            currentActionIndex = startIndex;
            action = GetOnce();
        }

        return action;
    }

    /// <summary>
    /// Like the plain loops, but each pass after the first restarts at the action index
    /// settings.LoopSection: with 5 actions and LoopSection 2, index 4 is followed by index 2.
    /// </summary>
    private PatrolAction GetLoopSection()
    {
        switch(settings.Loop)
        {
            case WaypointSettings.LoopMode.Manual:
                return GetLoopManual(settings.LoopSection);

            case WaypointSettings.LoopMode.Forever:
                return GetLoopForever(settings.LoopSection);
        }

        return null;
    }

    /// <summary>
    /// Returns the next action unless it is a separator. A looping separator gives the first action
    /// of the section it closes, and any other separator gives the first action after it. With
    /// actions A, S1, B, C, S2, D, reaching S2 gives B when it loops and D otherwise.
    /// </summary>
    private PatrolAction GetMultipleSection()
    {
        var action = GetOnce();
        var separator = action as PatrolSectionSeparator;

        if(separator != null)
        {
            var index = sections.IndexOf(separator);
            
            if(separator.ShouldLoop())
            {
                // In case this is the first section, 
                // we simply return the first action
                if(index == 0)
                {
                    return actions[0];
                }
                else if(index > 0)
                {
                    var next = actions.IndexOf(sections[index - 1]) + 1;
                    return actions[next];
                }
            }
            else
            {
                var next = actions.IndexOf(sections[index]) + 1;
                return actions[next];
            }
        }

        return action;
    }

    /// <summary>
    /// Scans from one past the current action for the next separator and makes the action after it
    /// current without starting it; if there is no later separator, nothing changes. With nothing
    /// current, it moves to the first action.
    /// </summary>
    public void GoToNextSection()
    {
        if(actions.Count > 0)
        {
            if(currentAction != null)
            {
                for(var i = currentActionIndex; i < actions.Count - 1; i++)
                {
                    var separator = actions[i] as PatrolSectionSeparator;
                    
                    if(separator != null)
                    {
                        var index = actions.IndexOf(separator) + 1;
                        
                        if(index < actions.Count)
                        {
                            currentAction = actions[index];
                            currentActionIndex = index + 1;
                        }

                        return;
                    }
                }
            }
            else
            {
                currentActionIndex = 0;
                currentAction = actions[0];
            }
        }
    }

    public void GoToPreviousSection()
    {
        if(actions.Count > 0)
        {
            if(currentAction != null)
            {
                // The scan starts one past the current action, so from inside a section the first
                // separator found is the one that opens it: with A, S1, B, C and C current, it
                // lands on B, the start of the current section.
                for(var i = Math.Min(currentActionIndex, actions.Count - 1); i >= 0; i--)
                {
                    if(i == 0)
                    {
                        currentAction = actions[0];
                    }
                    else
                    {
                        var separator = actions[i] as PatrolSectionSeparator;
                    
                        if(separator != null)
                        {
                            var index = actions.IndexOf(separator) + 1;
                        
                            if(index < actions.Count)
                            {
                                currentAction = actions[index];
                                currentActionIndex = index + 1;
                            }

                            return;
                        }
                    }
                }
            }
            else
            {
                currentActionIndex = 0;
                currentAction = actions[0];
            }
        }
    }

    /// <summary>
    /// Clears the loop and index counters and interrupts a running action, so the next Act starts
    /// again from index 0 with every loop available.
    /// </summary>
    public void ResetActionState()
    {
        currentLoop = 0;
        currentActionIndex = 0;

        if(currentAction != null)
        {
            currentAction.Interrupt();
            currentAction = null;
        }
    }

    public override int GetHashCode()
    {
        return Id;
    }

    public override bool Equals(object obj)
    {
        var w = obj as PatrolWaypoint;

        return w != null && w.Id == Id;
    }

#region ITimelineContainer implementation
    public void AddToTimeline(ITimelineItem item)
    {
        actions.Add(item as PatrolAction);
    }

    public void RemoveFromTimeline(ITimelineItem item)
    {
        actions.Remove(item as PatrolAction);
    }

    /// <summary>
    /// newIndex refers to the list after removal: with A, B, C, moving 0 to 2 gives B, C, A.
    /// </summary>
    public void MoveInTimeline(int currentIndex, int newIndex)
    {
        var action = actions[currentIndex];
        actions.RemoveAt(currentIndex);
        actions.Insert(newIndex, action);
    }

    public bool IsIndexValid(int index)
    {
        return actions.IsIndexValid(index);
    }
    #endregion
}
