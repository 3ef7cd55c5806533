/*
 * Editor for DontLoseZombieRule. Absolute mode edits a count; otherwise a percentage slider is
 * shown. Each control writes straight back to the rule.
 */
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

public class DontLoseZombieRuleMenu : ChallengeRuleMenu<DontLoseZombieRule>
{
    [SerializeField]
    private Toggle absoluteToggle;

    [SerializeField]
    private Slider percentageSlider;

    [SerializeField]
    private GameObject percentageContainer;

    [SerializeField]
    private Spinner countSpinner;

    [SerializeField]
    private GameObject countContainer;
    
    protected override void Initialize()
    {
        absoluteToggle.onValueChanged.AddListener(SetAbsolute);
        // The listener is attached first, so this assignment may already call SetAbsolute.
        absoluteToggle.isOn = Rule.Absolute;
        // Also called directly, because an unchanged toggle raises no event and the containers
        // would otherwise not be updated.
        SetAbsolute(Rule.Absolute);
        
        percentageSlider.onValueChanged.AddListener(SetPercentage);
        percentageSlider.value = Rule.Percentage;

        countSpinner.onEndEditInt.AddListener(SetCount);
        countSpinner.Value = Rule.Count;
    }

    private void SetAbsolute(bool absolute)
    {
        Rule.Absolute = absolute;

        percentageContainer.SetActive(!absolute);
        countContainer.SetActive(absolute);
    }

    private void SetPercentage(float percentage)
    {
        Rule.Percentage = percentage;
    }

    private void SetCount(int count)
    {
        Rule.Count = count;
    }
}
