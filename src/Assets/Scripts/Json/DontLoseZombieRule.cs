using UnityEngine;

/// <summary>
/// Determines if the challenge is completed by not losing zombies.
/// The test type is by absolute terms or percentage.
/// </summary>
public sealed class DontLoseZombieRule : ChallengeRule
{
    // The percentage of zombies that can be dead.
    public float Percentage = 0.0f;

    // The absolute number of zombies that can be dead.
    public int Count = 0;

    // The type of test.
    public bool Absolute = true;

    /// <summary>
    /// Checks if the rule is completed.
    /// If percentage mode, the total count with the static count will be used.
    /// </summary>
    /// <returns>True if completed.</returns>
    public override bool IsCompleted()
    {
        ZombiesRemaining zombie = ComponentSingleton<EndGameCondition>.Instance.ZombiesRemainingCondition;
        if (Absolute)
        {
            // Absolute mode: for example, Count 2 allows two dead zombies and fails on the third.
            return zombie.Dead <= Count;
        }

        // Percentage is a fraction of Total. For example, 1 dead of 4 gives 0.25, which passes
        // with Percentage 0.25. A level with no zombies always passes.
        return zombie.Total <= 0 || (float)zombie.Dead / zombie.Total <= Percentage;
    }

    /// <summary>
    /// Checks if the rule failed. Used in challenges.
    /// </summary>
    public override bool IsFailed()
    {
        // Dead never decreases, so once the limit is passed this rule stays failed.
        return IsCompleted() == false;
    }

    /// <summary>
    /// Returns a string to be shown in the UI as a headline.
    /// </summary>
    public static string GetTitle()
    {
        return "Don't Lose Zombies";
    }
}
