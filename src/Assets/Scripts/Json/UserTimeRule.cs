/// <summary>
/// Defines whether the user is allowed to slow down and or fast forward the time.
/// </summary>
public sealed class UserTimeRule : ChallengeRule
{
    // Determines if the challenge allows to pause the game.
    public bool AllowPause = true;

    // Determines if the challenge allows to fast forward the game.
    public bool AllowFastForward = true;

    // Determines if the user has paused the game.
    private bool paused = false;

    // Determines if the user has fast forwarded the game.
    private bool fastForwarded = false;


    /// <summary>
    /// The handler is attached here and not removed by this rule.
    /// </summary>
    public override void Initialize()
    {
        // Register the change spped event.
        TimeHud.OnUserChangeTime += RegisterPause;
    }

    /// <summary>
    /// Checks if the rule is completed. If not using or using the rule.
    /// </summary>
    /// <returns>True if completed.</returns>
    public override bool IsCompleted()
    {
        // Checks if the player has fast forwarded allowed or not.
        bool checkFast = AllowFastForward || fastForwarded == false;
        // Checks if the player has paused allowed or not.
        bool checkPause = AllowPause || paused == false;

        // Only complete the rule if both checks are complete.
        return checkPause && checkFast;
    }

    /// <summary>
    /// Checks if the rule is failed. Used in challenges.
    /// </summary>
    public override bool IsFailed()
    {
        return IsCompleted() == false;
    }

    /// <summary>
    /// Registers the speed chanage events.
    /// Pause changes to 0. Fast forward is any time above 1.
    /// </summary>
    /// <param name="timeScale">The new time scale.</param>
    public void RegisterPause(float timeScale)
    {
        // Only a time scale of 0 or below counts as a pause, and only one above 1 counts as fast
        // forward. A scale such as 0.5 is not recorded.
        if (timeScale <= 0.0f)
        {
            paused = true;
        }
        else if (timeScale > 1.0f)
        {
            // Both flags are never reset, so a single pause or fast forward is remembered for the
            // rest of the level.
            fastForwarded = true;
        }
    }

    /// <summary>
    /// Returns a string to be shown in the UI as a headline.
    /// </summary>
    public static string GetTitle()
    {
        return "User Time Usage";
    }
}
