/*
 * Forwards the "Win Challenge" and "Lose Challenge" signals to the win and lose calls of the
 * level's current challenge.
 */
using UnityEngine;

[SerializeInEditor("Challenge Unlocker")]
public class ChallengeUnlocker : BaseComponent
{
    [SignalReceiver("Win Challenge")]
    public void UnlockChallenge()
    {
        ComponentSingleton<LevelSettings>.Instance.Challenge.WinChallenge();
    }

    [SignalReceiver("Lose Challenge")]
    public void LoseChallenge()
    {
        ComponentSingleton<LevelSettings>.Instance.Challenge.LoseChallenge();
    }
}
