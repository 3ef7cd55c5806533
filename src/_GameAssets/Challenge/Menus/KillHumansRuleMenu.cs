/*
 * Editor for KillHumansRule. It offers a kill-all toggle, or else a count mode dropdown and a
 * count spinner, each writing straight back to the rule.
 */
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

public class KillHumansRuleMenu : ChallengeRuleMenu<KillHumansRule>
{
    [SerializeField]
    private Dropdown modeDropdown;

    [SerializeField]
    private Toggle killAllToggle;

    [SerializeField]
    private Spinner countSpinner;

    [SerializeField]
    private GameObject modeContainer;

    [SerializeField]
    private GameObject countContainer;

    protected override void Initialize()
    {
        killAllToggle.onValueChanged.AddListener(SetKillAll);
        killAllToggle.isOn = Rule.KillAll;

        // Options follow CountMode declaration order. SetMode casts the index back, so option
        // position and enum value are treated as the same number.
        foreach (var countModeEnum in System.Enum.GetNames(typeof(KillHumansRule.CountMode)))
        {
            modeDropdown.options.Add(new Dropdown.OptionData(countModeEnum));
        }

        // This is set before the listener exists, so the following assignment of the rule's mode
        // differs from it and reaches SetMode.
        modeDropdown.value = -1;
        modeDropdown.onValueChanged.AddListener(SetMode);
        modeDropdown.value = (int) Rule.Mode;

        countSpinner.onEndEditInt.AddListener(SetCount);
        countSpinner.Value = Rule.Count;

        // Applied directly so the containers match even when the toggle raised no event.
        SetKillAll(Rule.KillAll);
    }

    private void SetKillAll(bool killAll)
    {
        Rule.KillAll = killAll;
        modeContainer.SetActive(!killAll);
        countContainer.SetActive(!killAll);
    }

    private void SetMode(int index)
    {
        Rule.Mode = (KillHumansRule.CountMode)index;
    }

    private void SetCount(int count)
    {
        Rule.Count = count;
    }
}
