/// <summary>
/// Determines if the challenge is completed by killing a number of humans.
/// The test can count all kills, midair kills or grounded kills.
/// </summary>
public sealed class KillHumansRule : ChallengeRule
{
    /// <summary>
    /// Defines the counting mode.
    /// </summary>
    public enum CountMode
    {
        /// <summary>
        /// Count all kills.
        /// </summary>
        CountAll,

        /// <summary>
        /// Count only kills while humans are in mid air.
        /// </summary>
        CountMidair,

        /// <summary>
        /// Count only kills while humans are grounded.
        /// </summary>
        CountGrounded
    }

    // Determines if the rule will count all humans and not only a number of humans.
    public bool KillAll = false;

    // The number of humans to kill.
    public int Count = 0;

    // The way to count the kills.
    public CountMode Mode = CountMode.CountAll;


    /// <summary>
    /// Checks if the rule is completed.
    /// </summary>
    /// <returns>True if completed.</returns>
    public override bool IsCompleted()
    {
        KillHumans human = ComponentSingleton<EndGameCondition>.Instance.KillHumanCondition;
        if (KillAll == true)
        {
            // KillAll ignores Count and Mode. Alive includes fake humans, so a fake human still
            // counted blocks completion.
            return human.Alive == 0;
        }

        switch(Mode)
        {
            case CountMode.CountMidair:
                return human.DeadMidAir >= Count;

            case CountMode.CountGrounded:
                // Grounded kills are every kill not counted as mid air. For example, 5 dead with 2
                // mid air gives 3 grounded kills.
                return (human.Dead - human.DeadMidAir) >= Count;
        }

        return human.Dead >= Count;
    }

    /// <summary>
    /// Checks if the rule failed. Used in challenges.
    /// Always returns false.
    /// </summary>
    public override bool IsFailed()
    {
        // This rule never fails, so with AllowChallengeFailed it cannot end the challenge on its
        // own.
        return false;
    }

    /// <summary>
    /// Returns a string to be shown in the UI as a headline.
    /// </summary>
    public static string GetTitle()
    {
        return "Kill Enemies";
    }
}
