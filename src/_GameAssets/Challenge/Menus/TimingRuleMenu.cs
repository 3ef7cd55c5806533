/*
 * Edits TimingRule's duration with a float spinner, writing the value back when editing ends.
 */
using UIWidgets;
using UnityEngine;

public class TimingRuleMenu : ChallengeRuleMenu<TimingRule>
{
    [SerializeField]
    private SpinnerFloat countSpinner;

    protected override void Initialize()
    {
        countSpinner.onEndEditFloat.AddListener(SetCount);
        countSpinner.Value = Rule.Duration;
    }

    private void SetCount(float duration)
    {
        Rule.Duration = duration;
    }
}
