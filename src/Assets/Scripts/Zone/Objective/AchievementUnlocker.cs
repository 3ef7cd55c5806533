/*
 * On the "Win Challenge" signal, asks the achievement manager singleton to unlock the achievement
 * in AchievementId.
 */
using UnityEngine;

[SerializeInEditor("Achievement Unlocker")]
public class AchievementUnlocker : BaseComponent
{
    [SerializeInEditor("Achievement Id")]
    public AchievementType AchievementId;

    [SignalReceiver("Win Challenge")]
    public void UnlockAchievemnt()
    {
        ComponentSingleton<AchievementManager>.Instance.UnlockAchievement(AchievementId);
    }
}
