using System;
using System.Collections.Generic;

using Newtonsoft.Json;

/// <summary>
/// Contains rules to win or lose a level.
/// </summary>
public class Challenge
{
    /// <summary>
    /// Determines if the challenge can be completed. If not, will provide a win event.
    /// </summary>
    public bool AllowChallengeCompleted = true;

    /// <summary>
    /// Determines if the challenge can be failed. If not, will provide a lose event if all humans are dead.
    /// </summary>
    public bool AllowChallengeFailed = true;

    /// <summary>
    /// Rules to complete this challenge, keyed by rule type.
    /// </summary>
    [JsonProperty]
    private Dictionary<Type, ChallengeRule> rules;

    // Forcer the challenge to be won.
    private bool forcedWin;

    // Forces the challenge to be failed.
    private bool forcedFailed;

    // A list of only rules to complete the challenge.
    private List<ChallengeRule> checkList;

    /// <summary>
    /// Gets the challenge rules.
    /// </summary>
    [JsonIgnore]
    public Dictionary<Type, ChallengeRule> Rules
    {
        // The lazy getter also covers a challenge deserialized without a rules entry.
        get
        {
            // If the rule list is null then create a new one. Required for initialization.
            return rules = rules ?? new Dictionary<Type, ChallengeRule>();
        }
    }

    /// <summary>
    /// Initializes this challenge.
    /// </summary>
    public void Initialize()
    {
        // Initialize each challenge rule.
        foreach (ChallengeRule rule in Rules.Values)
        {
            // Initialize must run before IsCompleted and IsFailed, which read checkList. Rules
            // added to Rules afterwards are not in the snapshot and are not checked.
            rule.Initialize();
        }

        // Setup the optimized list for the challenge.
        checkList = new List<ChallengeRule>(Rules.Values);
    }

    /// <summary>
    /// Destroy this challenge so all references can be removed.
    /// </summary>
    public void Destroy()
    {
        // Destroy lets rules that subscribed to static events remove their handlers.
        foreach (ChallengeRule rule in Rules.Values)
        {
            rule.Destroy();
        }
    }


    #region Check Methods

    /// <summary>
    /// Checks if the challenge complete status.
    /// </summary>
    /// <returns>True if completed.</returns>
    public bool IsCompleted()
    {
        // A forced failure wins over a forced win.
        if (forcedFailed)
        {
            return false;
        }

        if (forcedWin)
        {
            return true;
        }

        int count = checkList.Count;
        // A challenge with no rules is neither completed nor failed.
        if (count == 0)
        {
            return false;
        }

        for (int i = 0; i < count; i++)
        {
            if (checkList[i].IsCompleted() == false)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Checks if the challenge already failed.
    /// </summary>
    /// <returns>True if the challenge failed.</returns>
    public bool IsFailed()
    {
        if (forcedFailed)
        {
            return true;
        }

        // A challenge with no rules never fails unless forced.
        int count = checkList.Count;
        if (count == 0)
        {
            return false;
        }

        for (int i = 0; i < count; i++)
        {
            if (checkList[i].IsFailed())
            {
                return true;
            }
        }

        return false;
    }

    #endregion Check Methods

    /// <summary>
    /// Gets the challenge rule of the desired type.
    /// </summary>
    /// <typeparam name="TRule">Rule to search.</typeparam>
    /// <returns>Instance of the challenge rule</returns>
    public TRule GetRule<TRule>() where TRule : ChallengeRule
    {
        ChallengeRule rule;
        // The lookup uses the level's current challenge, not this instance's rules. Rules are
        // keyed by type, so there is at most one rule of each type.
        if (ComponentSingleton<LevelSettings>.Instance.Challenge.Rules.TryGetValue(typeof(TRule), out rule))
        {
            return rule as TRule;
        }

        return default(TRule);
    }

    /// <summary>
    /// Forcer challenge completed event.
    /// </summary>
    public void WinChallenge()
    {
        forcedWin = true;
    }

    /// <summary>
    /// Forcer challenge failed event.
    /// </summary>
    public void LoseChallenge()
    {
        forcedFailed = true;
    }
}
