/*
 * When signaled, updates which end-game checks the EndGameCondition singleton runs: human kills,
 * zombie count, target kills and zombies escaping. Each check has its own editor-set Control
 * value, applied independently and in that order. One signal can therefore turn some checks on,
 * turn others off and flip the rest. Win, Complete and Lose forward straight to the matching
 * level-ending calls on the same singleton.
 */
using UnityEngine;

[SerializeInEditor("On Update Conditions")]
public class EndGameControl : BaseComponent
{
    /// <summary>
    /// Each Control field picks On, Off or Toggle for one check. Any other value leaves that check
    /// as it is.
    /// </summary>
    [SerializeInEditor]
    private Control checkHumanKills;
    [SerializeInEditor]
    private Control checkZombieCount;
    [SerializeInEditor]
    private Control checkTargetKills;
   [SerializeInEditor]
    private Control checkZombieEscape;

    [SignalReceiver]
    public void UpdateContidions()
    {
        // On adds the human-kill check and Off removes it. Toggle asks IsChecking first, so a
        // running check is removed and a stopped one is added.
        switch (checkHumanKills)
        {
            case Control.On:
                ComponentSingleton<EndGameCondition>.Instance.AddCheck(ConditionCheckState.CheckHumanKills);
                break;

            case Control.Off:
                ComponentSingleton<EndGameCondition>.Instance.RemoveCheck(ConditionCheckState.CheckHumanKills);
                break;

            // Toggle reads the state at signal time, so two Toggle signals in a row bring the
            // check back to where it started.
            case Control.Toggle:
                if (!ComponentSingleton<EndGameCondition>.Instance.IsChecking(ConditionCheckState.CheckHumanKills))
                    ComponentSingleton<EndGameCondition>.Instance.AddCheck(ConditionCheckState.CheckHumanKills);
                else
                    ComponentSingleton<EndGameCondition>.Instance.RemoveCheck(ConditionCheckState.CheckHumanKills);
                break;

            default:
                break;
        }

        // Zombie-count check, handled the same way. Each switch touches only its own
        // ConditionCheckState, so the result does not depend on the human-kill switch before it.
        switch (checkZombieCount)
        {
            case Control.On:
                ComponentSingleton<EndGameCondition>.Instance.AddCheck(ConditionCheckState.CheckZombieCount);
                break;

            case Control.Off:
                ComponentSingleton<EndGameCondition>.Instance.RemoveCheck(ConditionCheckState.CheckZombieCount);
                break;

            case Control.Toggle:
                if (!ComponentSingleton<EndGameCondition>.Instance.IsChecking(ConditionCheckState.CheckZombieCount))
                    ComponentSingleton<EndGameCondition>.Instance.AddCheck(ConditionCheckState.CheckZombieCount);
                else
                    ComponentSingleton<EndGameCondition>.Instance.RemoveCheck(ConditionCheckState.CheckZombieCount);
                break;

            default:
                break;
        }

        // Target-kill check, with the same On, Off and Toggle handling.
        switch (checkTargetKills)
        {
            case Control.On:
                ComponentSingleton<EndGameCondition>.Instance.AddCheck(ConditionCheckState.CheckTargetKills);
                break;

            case Control.Off:
                ComponentSingleton<EndGameCondition>.Instance.RemoveCheck(ConditionCheckState.CheckTargetKills);
                break;

            case Control.Toggle:
                if (!ComponentSingleton<EndGameCondition>.Instance.IsChecking(ConditionCheckState.CheckTargetKills))
                    ComponentSingleton<EndGameCondition>.Instance.AddCheck(ConditionCheckState.CheckTargetKills);
                else
                    ComponentSingleton<EndGameCondition>.Instance.RemoveCheck(ConditionCheckState.CheckTargetKills);
                break;

            default:
                break;
        }

        // Zombie-escape check, the last one applied. It maps to
        // ConditionCheckState.CheckZombiesEscape.
        switch (checkZombieEscape)
        {
            case Control.On:
                ComponentSingleton<EndGameCondition>.Instance.AddCheck(ConditionCheckState.CheckZombiesEscape);
                break;

            case Control.Off:
                ComponentSingleton<EndGameCondition>.Instance.RemoveCheck(ConditionCheckState.CheckZombiesEscape);
                break;

            case Control.Toggle:
                if (!ComponentSingleton<EndGameCondition>.Instance.IsChecking(ConditionCheckState.CheckZombiesEscape))
                    ComponentSingleton<EndGameCondition>.Instance.AddCheck(ConditionCheckState.CheckZombiesEscape);
                else
                    ComponentSingleton<EndGameCondition>.Instance.RemoveCheck(ConditionCheckState.CheckZombiesEscape);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Win and Complete call different methods on EndGameCondition, WinLevel and CompleteLevel.
    /// Which one a level uses depends on how its signals are wired.
    /// </summary>
    [SignalReceiver]
    public void Win()
    {
        ComponentSingleton<EndGameCondition>.Instance.WinLevel();
    }

    [SignalReceiver]
    public void Complete()
    {
        ComponentSingleton<EndGameCondition>.Instance.CompleteLevel();
    }

    [SignalReceiver]
    public void Lose()
    {
        ComponentSingleton<EndGameCondition>.Instance.LoseLevel();
    }
}
