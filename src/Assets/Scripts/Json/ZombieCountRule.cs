/// <summary>
/// Determines if the challenge is completed by adding a number of zombies.
/// The test can be absolute or percentage.
/// </summary>
public sealed class ZombieCountRule : ChallengeRule
{
    // THe percentage of zombies to add.
    public float Percentage = 0.0f;

    // The abolute number of zombies to add.
    public int Count = 0;

    // Determines if this rule is absolute or percentage.
    public bool Absolute = true;

    /// <summary>
    /// Checks if the rule is completed.
    /// If percentage mode, the alive count relative to the total count will be used.
    /// </summary>
    /// <returns>True if completed.</returns>
    public override bool IsCompleted()
    {
        ZombiesRemaining zombie = ComponentSingleton<EndGameCondition>.Instance.ZombiesRemainingCondition;
        if (Absolute)
        {
            // Alive includes fake zombies, so spawned mutations count toward Count.
            return zombie.Alive >= Count;
        }

        // For example, 3 alive of 4 gives 0.75. Because of fakes the ratio can exceed 1. A level
        // with no tracked zombies always passes.
        return zombie.Total <= 0 || (float)zombie.Alive / zombie.Total >= Percentage;
    }

    /// <summary>
    /// Checks if the rule is failed. Used in challenges.
    /// THIS ALWAYS ARE FALSE.
    /// </summary>
    /// <returns>False</returns>
    public override bool IsFailed()
    {
        return false;
    }

    /// <summary>
    /// Returns a string to be shown in the UI as a headline.
    /// </summary>
    public static string GetTitle()
    {
        return "Zombie Count";
    }
}
