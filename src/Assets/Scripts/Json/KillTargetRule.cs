using UnityEngine;

/// <summary>
/// Defines a rule where the player should kill the killTarget level element to complete the level.
/// </summary>
public sealed class KillTargetRule : ChallengeRule
{
    // The number of targets.
    public int Count = 0;

    // The current count of killed targets.
    private int currentCount = 0;


    public override void Initialize()
    {
        // Kills counted here are separate from the KillTarget condition and come only from
        // RegisterKilledTarget.
        currentCount = 0;
    }

    /// <summary>
    /// Checks if the rule is completed.
    /// </summary>
    /// <returns>True if complete.</returns>
    public override bool IsCompleted()
    {
        // A Count of zero is met from the start.
        return currentCount >= Count;
    }

    /// <summary>
    /// Checks if the rule failed. Used in challenges.
    /// This always returns false since this rule is also the win condition.
    /// </summary>
    /// <returns>False</returns>
    public override bool IsFailed()
    {
        return false;
    }

    /// <summary>
    /// Registers a killed target.
    /// </summary>
    public void RegisterKilledTarget()
    {
        currentCount++;
    }

    /// <summary>
    /// Returns a string to be shown in the UI as a headline.
    /// </summary>
    public static string GetTitle()
    {
        return "Kill Targets";
    }
}
