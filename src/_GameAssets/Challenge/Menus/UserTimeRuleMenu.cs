/*
 * Edits UserTimeRule's pause and fast-forward permissions with two toggles that write straight to
 * the rule. Listeners are attached before the toggles take the rule's values, so any change event
 * only writes the same values back.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserTimeRuleMenu : ChallengeRuleMenu<UserTimeRule>
{
    [SerializeField]
    private Toggle allowPauseToggle;

    [SerializeField]
    private Toggle allowFastForwardToggle;

    protected override void Initialize()
    {
        allowPauseToggle.onValueChanged.AddListener(SetAllowPause);
        allowPauseToggle.isOn = Rule.AllowPause;

        allowFastForwardToggle.onValueChanged.AddListener(SetAllowFastForward);
        allowFastForwardToggle.isOn = Rule.AllowFastForward;
    }

    private void SetAllowPause(bool allowPause)
    {
        Rule.AllowPause = allowPause;
    }

    private void SetAllowFastForward(bool allowFastForward)
    {
        Rule.AllowFastForward = allowFastForward;
    }
}
