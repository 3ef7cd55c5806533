/*
 * Edits TriggerRule's count with an integer spinner, writing the value back when editing ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class TriggerRuleMenu : ChallengeRuleMenu<TriggerRule>
{
    [SerializeField]
    private UIWidgets.Spinner countSpinner;

    protected override void Initialize()
    {
        countSpinner.onEndEditInt.AddListener(SetCount);
        countSpinner.Value = Rule.Count;
    }

    private void SetCount(int count)
    {
        Rule.Count = count;
    }
}
