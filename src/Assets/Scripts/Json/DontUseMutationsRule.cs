using System;
using System.Collections.Generic;

using Newtonsoft.Json;

/// <summary>
/// Determines if the challenge is completed if the player avoids the listed mutations.
/// </summary>
public sealed class DontUseMutationsRule : ChallengeRule
{
    // The mutations the player should avoid.
    [JsonProperty]
    private List<MutationType> mutationsToAvoid = new List<MutationType>();

    // The mutations the player used during the level.
    private HashSet<MutationType> mutationsUsed = new HashSet<MutationType>();

    /// <summary>
    /// The constructor also runs on JSON deserialization, so every deserialized rule subscribes;
    /// Destroy must be called to unsubscribe from the static event.
    /// </summary>
    public DontUseMutationsRule()
    {
        // Register as an event.
        MutationSelector.OnMutationApplied += RegisterMutationUse;
    }

    /// <summary>
    /// Gets the mutations the player should avoid.
    /// </summary>
    [JsonIgnore]
    public List<MutationType> MutationsToAvoid { get { return mutationsToAvoid; } }


    /// <summary>
    /// Destroys the challenge rule and removes all event references.
    /// </summary>
    public override void Destroy()
    {
        MutationSelector.OnMutationApplied -= RegisterMutationUse;
    }


    /// <summary>
    /// Checks if the rule is completed.
    /// Determines if the player used any of the mutations to avoid during the level.
    /// </summary>
    /// <returns>True if the rule is completed.</returns>
    public override bool IsCompleted()
    {
        // An empty avoid list always completes.
        for (int i = 0; i < mutationsToAvoid.Count; i++)
        {
            MutationType type = mutationsToAvoid[i];
            if (mutationsUsed.Contains(type))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Checks if the rule is failed.
    /// </summary>
    /// <returns>True if the rule is failed.</returns>
    public override bool IsFailed()
    {
        // Used mutations are never cleared, so one avoided mutation fails the rule for the rest of
        // the level.
        return IsCompleted() == false;
    }

    /// <summary>
    /// Register a used mutation.
    /// </summary>
    /// <param name="mutation">Mutation to register.</param>
    public void RegisterMutationUse(MutationType mutation)
    {
        mutationsUsed.Add(mutation);
    }

    /// <summary>
    /// Returns the title of this rule.
    /// </summary>
    /// <returns>Title string.</returns>
    public static string GetTitle()
    {
        return "Don't Use Mutations";
    }
}
