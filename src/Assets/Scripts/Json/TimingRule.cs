using UnityEngine;

/// <summary>
/// Sets the duration of the level and completes when the time count is finished.
/// </summary>
public sealed class TimingRule : ChallengeRule
{
    // The duration of the rule.
    public float Duration;


    public override void Initialize()
    {
    }

    /// <summary>
    /// Checks if the rule is completed.
    /// </summary>
    /// <returns>True if completed.</returns>
    public override bool IsCompleted()
    {
        // For example, with Duration 60 a timespan of exactly 60 still passes and anything above
        // fails. Completed and failed are always exact opposites.
        return GameManager.Instance.LevelTimer.Timespan <= Duration;
    }

    /// <summary>
    /// Checks if the rule is failed.
    /// </summary>
    /// <returns>True if the rule is failed.</returns>
    public override bool IsFailed()
    {
        return GameManager.Instance.LevelTimer.Timespan > Duration;
    }

    /// <summary>
    /// Returns a string to be shown in the UI as a headline.
    /// </summary>
    public static string GetTitle()
    {
        return "Limited Time";
    }
}
