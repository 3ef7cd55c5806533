using UnityEngine;

/// <summary>
/// Defines a rule where the player should press the trigger button to complete the level.
/// </summary>
public sealed class TriggerRule : ChallengeRule
{
    // The number of times a player should click the trigger.
    public int Count = 0;


    // The current number of clicks.
    private int currentCount = 0;

    /// <summary>
    /// Checks if the rule is completed.
    /// </summary>
    /// <returns>True if completed.</returns>
    public override bool IsCompleted()
    {
        // A Count of zero is met from the start.
        return currentCount >= Count;
    }

    /// <summary>
    /// Checks if the rule is successfully failed. Used in challenges.
    /// THIS ALWAYS RETURN FALSE.
    /// </summary>
    /// <returns>False</returns>
    public override bool IsFailed()
    {
        // This rule never fails, so it can only hold a challenge back from completing.
        return false;
    }

    /// <summary>
    /// Registers a trigger press.
    /// </summary>
    public void RegisterTrigger()
    {
        currentCount++;
    }

    /// <summary>
    /// Returns a string to be shown in the UI as a headline.
    /// </summary>
    public static string GetTitle()
    {
        return "Triggers";
    }
}
