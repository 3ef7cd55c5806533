/// <summary>
/// End-of-level data: outcome, current and next chapter and level, title, challenge, counts and
/// time as strings, unlock flag and load delay.
/// </summary>
public struct EndGameParam
{
    public EndLevelState EndLevelState;

    public Chapter CurrentLevelChapter;
    public Level CurrentLevel;

    public Chapter NextLevelChapter;
    public Level NextLevel;

    public LocalizableString Title;
    public LocalizableString Challenge;
    public bool ChallengeComplete;

    public string HumanKilled;
    public string TotalHuman;
    public string RemainingZombie;
    public string TotalZombie;
    public string Time;

    public bool Unlock;
    public float LoadDelay;
}
