using System;
using System.Collections.Generic;

using Newtonsoft.Json;

/// <summary>
/// Sets a limit of mutations the player s allowed to use during the level.
/// The limit si set per type. 
/// </summary>
public sealed class LimitedMutationsUseRule : ChallengeRule
{
    // The list of mutations and its limit. For example Vaporize can only be used 3 times.
    [JsonProperty]
    private readonly Dictionary<MutationType, int> mutationLimits = new Dictionary<MutationType, int>();

    // The list of current mutations used.
    private readonly Dictionary<MutationType, int> mutationCounts = new Dictionary<MutationType, int>();
    private MutationType selectedType;
    private bool updateList;

    private static MutationType[] allMutations;

    /// <summary>
    /// The constructor also runs on JSON deserialization, so every deserialized rule subscribes;
    /// Destroy must be called to unsubscribe.
    /// </summary>
    public LimitedMutationsUseRule()
    {
        if (allMutations == null)
        {
            // The mutation list is cached once in a static field and shared by all instances.
            allMutations = Enum.GetValues(typeof(MutationType)) as MutationType[];
        }

        // Register to the mutataion applied event.
        MutationSelector.OnMutationApplied += RegisterMutationUse;
    }

    /// <summary>
    /// Gets the mutations limits.
    /// </summary>
    public Dictionary<MutationType, int> MutationLimits { get { return mutationLimits; } }

    /// <summary>
    /// Destroys the challenge rule and unregister event references.
    /// </summary>
    public override void Destroy()
    {
        MutationSelector.OnMutationApplied -= RegisterMutationUse;
    }

    /// <summary>
    /// Checks if each mutation currently applied is lower or equal than the defined mutation limit.
    /// </summary>
    /// <returns>True if the conditions are met.</returns>
    public override bool IsCompleted()
    {
        // Only types listed in mutationLimits are restricted, and a limit of zero fails on the
        // first use.
        foreach(var pair in mutationLimits)
        {
            // If the mutation has not been used, it's fine.
            if (mutationCounts.ContainsKey(pair.Key))
            {
                // If the used count of mutaion is bigger than the set limit, fail the rule.
                if (mutationCounts[pair.Key] > mutationLimits[pair.Key])
                {
                    // A limit is exceeded only above its value. For example, with a limit of 3,
                    // three uses pass and a fourth fails.
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Checks if the level is failed. Used in challenges.
    /// </summary>
    /// <returns>True if the rule is failed.</returns>
    public override bool IsFailed()
    {
        return IsCompleted() == false;
    }

    /// <summary>
    /// Register the given mutation and increment the used count.
    /// </summary>
    /// <param name="mutation">Mutation applied.</param>
    public void RegisterMutationUse(MutationType mutation)
    {
        if (mutationCounts.ContainsKey(mutation) == false)
        {
            mutationCounts.Add(mutation, 0);
        }

        // Counts only grow, so once failed this rule stays failed.
        mutationCounts[mutation]++;
    }

    /// <summary>
    /// Returns a string to be shown in the UI as a headline.
    /// </summary>
    public static string GetTitle()
    {
        return "Limited Mutations Use";
    }
}
