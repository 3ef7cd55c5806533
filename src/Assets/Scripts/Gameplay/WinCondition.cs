using System;
using System.Collections.Generic;

using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// Contains a counter and checks if a condition is completed.
/// </summary>
[Serializable]
public abstract class BaseCondition
{
    /// <summary>
    /// Event called when the condition has changed.
    /// </summary>
    public Action OnChanged;


    /// <summary>
    /// Checks if the condition is completed.
    /// </summary>
    /// <returns>True if the condition is completed.</returns>
    public abstract bool IsCompleted();

    /// <summary>
    /// Gets some information to display about the completion of this condition.
    /// </summary>
    /// <returns>The information to display relative to the completion of this condition.</returns>
    public abstract int GetInfo();

    /// <summary>
    /// Sends the event is the condition has changed.
    /// </summary>
    protected void SendOnChanged()
    {
        // Listeners are optional; a null event is skipped.
        if (OnChanged != null)
        {
            OnChanged();
        }
    }

    // Notifies the listeners that the condition has changed.
    public void Update()
    {
        // This lets outside code raise OnChanged; EndGameCondition calls it when the checked mask
        // changes.
        SendOnChanged();
    }
}

/// <summary>
/// Condition to kill an amount of humans in the level.
/// </summary>
public class KillHumans : BaseCondition
{
    // Hashset of the humans spawened.
    private readonly HashSet<HumanBehaviour> humans = new HashSet<HumanBehaviour>();

    // The amount of kills needed to complete the condition.
    private int killNeeded;

    /// <summary>
    /// Gets the alive count.
    /// </summary>
    public int Alive
    {
        // Alive also moves with AddFake and RemoveFake, so it can differ from the tracked humans.
        // Total and Dead count only tracked humans.
        get;
        private set;
    }

    /// <summary>
    /// Gets the dead count.
    /// </summary>
    public int Dead
    {
        get;
        protected set;
    }

    /// <summary>
    /// Gets the number of humans killed in mid air.
    /// </summary>
    public int DeadMidAir
    {
        get;
        protected set;
    }

    /// <summary>
    /// Gets the total count of humans.
    /// </summary>
    public int Total
    {
        get;
        protected set;
    }

    /// <summary>
    /// Gets or sets the kill needed to complete the condition.
    /// </summary>
    public int KillNeeded
    {
        get { return killNeeded; }
        set
        {
            // Listeners are notified only when the value actually changes.
            if (killNeeded != value)
            {
                killNeeded = value;
                SendOnChanged();
            }
        }
    }

    /// <summary>
    /// Adds the given human to the condition.
    /// </summary>
    /// <param name="source">Human to add.</param>
    public void Add(HumanBehaviour source)
    {
        // Null and duplicate humans are ignored, so each human adds one to Alive and Total at most
        // once.
        if (source != null && humans.Contains(source) == false)
        {
            humans.Add(source);
            Alive++;
            Total++;
            SendOnChanged();
        }
    }

    /// <summary>
    /// Kills the human and updates the data.
    /// </summary>
    /// <param name="source">The human to kill.</param>
    public void Kill(HumanBehaviour source)
    {
        // Only tracked humans are counted, so a second Kill on the same human does nothing.
        if (source != null && humans.Contains(source))
        {
            humans.Remove(source);
            Alive--;
            Dead++;

            // The airborne state is read before SendOnChanged so DeadMidAir is up to date when
            // listeners run.
            if (IsNotGrounded(source.Mover))
            {
                DeadMidAir++;
            }

            SendOnChanged();
        }
    }

    private bool IsNotGrounded(Moveable mover)
    {
        if (mover.IsGrounded == true)
        {
            return false;
        }      

        // A push replaces the airborne state, so the state before the push decides whether the
        // kill was mid air. JumpLedge counts only when the human was not pushed.
        if(mover.State == MoveableState.Pushed)
        {
            return mover.PreviousState == MoveableState.Falling || mover.PreviousState == MoveableState.Jumping || mover.PreviousState == MoveableState.JumpFalling;
        }

        return mover.State == MoveableState.Falling || mover.State == MoveableState.Jumping || mover.State == MoveableState.JumpLedge || mover.State == MoveableState.JumpFalling;
    }

    /// <summary>
    /// Removes the human from the condition.
    /// </summary>
    /// <param name="source">Human to remove.</param>
    public void Remove(HumanBehaviour source)
    {
        // Removing a human lowers Total and Alive without counting a death.
        if (source != null && humans.Contains(source))
        {
            humans.Remove(source);
            Alive--;
            Total--;
            SendOnChanged();
        }
    }

    /// <summary>
    /// Adds a human but does not track it.
    /// Used by the missile mutation.
    /// </summary>
    public void AddFake()
    {
        // Each call must be matched by RemoveFake so Alive returns to the tracked count.
        Alive++;
        SendOnChanged();
    }

    /// <summary>
    /// Removes a human but does not track it.
    /// Used by the missile mutation.
    /// </summary>
    public void RemoveFake()
    {
        Alive--;
        SendOnChanged();
    }

    /// <summary>
    /// Determines if the condition is complete.
    /// </summary>
    /// <returns>True if the condition is completed.</returns>
    public override bool IsCompleted()
    {
        // A KillNeeded of zero or less is met before any kill.
        return Dead >= KillNeeded;
    }

    /// <summary>
    /// Gets the amount dead a needed for this condition.
    /// </summary>
    /// <returns>The info relative to the completion of this condition.</returns>
    public override int GetInfo()
    {
        return Dead;
    }
}

/// <summary>
/// Condtion for killing a number of killTarget level elements.
/// </summary>
public sealed class KillTarget : BaseCondition
{
    // Hastset of spawned targets.
    private readonly HashSet<GameObject> targets = new HashSet<GameObject>();

    // The total number of targets to complete this condition.
    public int TotalTarget;

    /// <summary>
    /// Gets the total killed target.
    /// </summary>
    public int KilledTarget
    {
        get;
        private set;
    }

    /// <summary>
    /// Adds a new target.
    /// </summary>
    /// <param name="source">Target to add.</param>
    public void Add(GameObject source)
    {
        // Null and duplicate targets are ignored. TotalTarget counts additions and is never
        // lowered by a kill.
        if (source != null && targets.Contains(source) == false)
        {
            targets.Add(source);
            TotalTarget++;
            SendOnChanged();
        }
    }

    /// <summary>
    /// Kills the desired target.
    /// </summary>
    /// <param name="source">Target to kill.</param>
    public void Kill(GameObject source)
    {
        if (source != null && targets.Contains(source))
        {
            targets.Remove(source);
            KilledTarget++;
            SendOnChanged();
        }
    }

    /// <summary>
    /// Determines if the condition is complete.
    /// </summary>
    /// <returns>True if condition is complete.</returns>
    public override bool IsCompleted()
    {
        // At least one kill is required, so a level with no targets never meets this. For example,
        // 3 targets added and 3 killed gives true.
        return KilledTarget > 0 && targets.Count <= 0;
    }

    /// <summary>
    /// Gets the amount of target to kill for this condition.
    /// </summary>
    /// <returns>The info relative to the completion of this condition.</returns>
    public override int GetInfo()
    {
        // This is the number of targets still alive, not the number killed.
        return targets.Count;
    }
}

/// <summary>
/// Condition for allowing a number of zombies to escape.
/// </summary>
public sealed class ZombiesEscape : BaseCondition
{
    // The number of escapes allowed in this condition.
    private int escapeNeeded;

    /// <summary>
    /// Gets the total number of escaped zombies.
    /// </summary>
    public int EscapedZombies
    {
        get;
        private set;
    }

    /// <summary>
    /// Gets or sets the number of escaped zombies to complete this condition.
    /// </summary>
    public int EscapeNeeded
    {
        get { return escapeNeeded; }
        set
        {
            if (escapeNeeded != value)
            {
                escapeNeeded = value;
                SendOnChanged();
            }
        }
    }

    /// <summary>
    /// Registers a zombie escape.
    /// </summary>
    public void Add()
    {
        // Escapes are not tracked per zombie, so each call counts one escape.
        EscapedZombies++;
        SendOnChanged();
    }

    /// <summary>
    /// Determines if the condition is completed.
    /// </summary>
    /// <returns>True if the condition is completed.</returns>
    public override bool IsCompleted()
    {
        // An escapeNeeded of zero is met before any escape.
        return EscapedZombies >= escapeNeeded;
    }

    /// <summary>
    /// Informations about the escaped zombies for this condition.
    /// </summary>
    /// <returns>Number of escaped zombies.</returns>
    public override int GetInfo()
    {
        return EscapedZombies;
    }
}

/// <summary>
/// Condition to track the number of zombies in the level.
/// The zombies remaining can be tracked either because they die or wakeup.
/// </summary>
public sealed class ZombiesRemaining : BaseCondition
{
    // The list of zombies in the current level.
    private readonly HashSet<GameObject> zombies = new HashSet<GameObject>();

    /// <summary>
    /// Gets the alive count.
    /// </summary>
    public int Alive
    {
        get;
        private set;
    }

    /// <summary>
    /// Gets the dead count.
    /// </summary>
    public int Dead
    {
        get;
        private set;
    }

    /// <summary>
    /// Gets the total count.
    /// </summary>
    public int Total
    {
        get;
        private set;
    }

    /// <summary>
    /// Gets the static count. The number of zombies that already started awake.
    /// </summary>
    public int Static
    {
        get;
        private set;
    }

    /// <summary>
    /// Gets the count of zombies awaken.
    /// </summary>
    public int Awaken
    {
        get;
        private set;
    }

    /// <summary>
    /// Adds a zombie to track.
    /// </summary>
    /// <param name="source">Zombie to track.</param>
    public void Add(GameObject source)
    {
        // Null and duplicate zombies are ignored.
        if (source != null && zombies.Contains(source) == false)
        {
            zombies.Add(source);
            Alive++;
            Total++;
            SendOnChanged();
        }
    }

    /// <summary>
    /// Adds a zombie to the static count. When levels already begin with one or more zombies awaken.
    /// </summary>
    public void AddStatic()
    {
        // Static and Awaken do not raise OnChanged, and nothing here lowers them.
        Static++;
    }

    /// <summary>
    /// Adds a zombie to the awaken count. Zombies that wake up during the level.
    /// </summary>
    public void WakeZombie()
    {
        Awaken++;
    }

    /// <summary>
    /// Kill the desired zombie.
    /// </summary>
    /// <param name="source">The zombie to kill.</param>
    public void Kill(GameObject source)
    {
        if (source != null && zombies.Contains(source))
        {
            zombies.Remove(source);
            Alive--;
            Dead++;
            SendOnChanged();
        }
    }

    /// <summary>
    /// Adds a zombie but does not register it as a real zombie. Usually used for spawning mutations.
    /// </summary>
    public void AddFake()
    {
        // Each call must be matched by RemoveFake so Alive returns to the tracked count.
        Alive++;
        SendOnChanged();
    }

    /// <summary>
    /// Removes a zombie but does not register it as a real zombie. Usually used for spawning mutations.
    /// </summary>
    public void RemoveFake()
    {
        Alive--;
        SendOnChanged();
    }

    /// <summary>
    /// Checks if the condition is completed.
    /// </summary>
    /// <returns>True if the condition is completed.</returns>
    public override bool IsCompleted()
    {
        // Running out of zombies is not enough on its own. The condition waits until the mutation
        // selector no longer allows those mutation types.
        return Alive <= 0 && ComponentSingleton<MutationSelector>.Instance.CanUse(MutationType.None, MutationType.Contamination) == false;
    }

    /// <summary>
    /// Gets the number of zombies alive for this condition.
    /// </summary>
    /// <returns>Number of zombies alive.</returns>
    public override int GetInfo()
    {
        return Alive;
    }
}
