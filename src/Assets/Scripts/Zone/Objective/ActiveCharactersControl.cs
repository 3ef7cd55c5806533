/*
 * Each signal receiver makes one call to the EndGameCondition singleton. It adds or removes a fake
 * entry on either the zombies-remaining condition or the kill-human condition, and each Add has a
 * matching Remove.
 */
using UnityEngine;

[SerializeInEditor]
public class ActiveCharactersControl : BaseComponent
{
    [SignalReceiver]
    public void AddZombie()
    {
        ComponentSingleton<EndGameCondition>.Instance.ZombiesRemainingCondition.AddFake();
    }

    [SignalReceiver]
    public void RemoveZombie()
    {
        ComponentSingleton<EndGameCondition>.Instance.ZombiesRemainingCondition.RemoveFake();
    }

    [SignalReceiver]
    public void AddHuman()
    {
        ComponentSingleton<EndGameCondition>.Instance.KillHumanCondition.AddFake();
    }

    [SignalReceiver]
    public void RemoveHuman()
    {
        ComponentSingleton<EndGameCondition>.Instance.KillHumanCondition.RemoveFake();
    }
}
