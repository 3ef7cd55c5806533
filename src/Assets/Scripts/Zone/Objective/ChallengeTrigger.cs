/*
 * On signal, registers one trigger with the current challenge's TriggerRule. Challenges without
 * that rule ignore the signal.
 */
using UnityEngine;

[SerializeInEditor("Challenge Trigger")]
public sealed class ChallengeTrigger : BaseComponent
{
    [SignalReceiver]
    public void Register()
    {
        var rule = ComponentSingleton<LevelSettings>.Instance.Challenge.GetRule<TriggerRule>();
        if (rule != null)
            rule.RegisterTrigger();
    }
}
