/// <summary>
/// Determines if the challenge is completed by awakeing a number of zombies.
/// The test can be absolute or percentage.
/// </summary>
public sealed class WakeZombieRule : ChallengeRule
{
    // The percentage of zombies to wake up.
    public float Percentage = 0.0f;

    // The abolute number of zombies to wake up.
    public int Count = 0;

    // Determines if this rule is absolute or percentage.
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
            // Absolute mode counts zombies woken during the level; zombies that started awake are
            // counted in Static instead.
            return zombie.Awaken >= Count;
        }

        // The ratio is Awaken over Static. For example, 2 of 4 gives 0.5. With Static 0 the float
        // division gives infinity when Awaken is above 0, which passes, and NaN when Awaken is 0,
        // which fails.
        return zombie.Total <= 0 || (float)zombie.Awaken / zombie.Static >= Percentage;
    }

    /// <summary>
    /// Checks if the rule is failed. Used in challenges.
    /// THIS ALWAYS RETURN FALSE.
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
        return "Wake Zombies";
    }
}
