/*
 * Edits KillTargetRule's count with a spinner, writing the value back when editing ends.
 */
using UIWidgets;
using UnityEngine;

public class KillTargetRuleMenu : ChallengeRuleMenu<KillTargetRule>
{
    [SerializeField]
    private Spinner countSpinner;
    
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
