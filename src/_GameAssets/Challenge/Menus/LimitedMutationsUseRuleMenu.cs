/*
 * Editor for LimitedMutationsUseRule, whose MutationLimits maps a mutation to a limit. The
 * dropdown offers mutations without a limit, and the list view shows those with one. Each list
 * item's spinner edits that mutation's limit. Adding moves a mutation from the dropdown into the
 * list with limit 0; removing looks up the row's name, drops that key and rebuilds the dropdown.
 */
using System;
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

public class LimitedMutationsUseRuleMenu : ChallengeRuleMenu<LimitedMutationsUseRule>
{
    [SerializeField]
    private Dropdown availableMutations;

    [SerializeField]
    private Button addMutationButton;

    [SerializeField]
    private Button removeMutationButton;

    [SerializeField]
    private ListView mutationLimitsList;

    private readonly MutationType[] allMutations;
    private int selectedAddMutation;
    private int selectedRemoveMutation;

    public LimitedMutationsUseRuleMenu()
    {
        allMutations = Enum.GetValues(typeof(MutationType)) as MutationType[];
    }

    protected override void Initialize()
    {
        availableMutations.onValueChanged.AddListener(SetSelectedMutation);
        addMutationButton.onClick.AddListener(AddMutation);
        removeMutationButton.onClick.AddListener(RemoveMutation);

        mutationLimitsList.OnSelect.AddListener(SelectMutationToRemove);

        //initialize dropdown box
        RebuildMutationsList();

        //initialize mutations list
        foreach (var mutationToAvoid in Rule.MutationLimits.Keys)
        {
            mutationLimitsList.Add(mutationToAvoid.ToString());
        }

        //set initial values
        mutationLimitsList.OnItemUpdate.AddListener(UpdateMutationCount);
    }

    private void SelectMutationToRemove(int index, ListViewItem item)
    {
        selectedRemoveMutation = index;
    }

    private void SetMutationCount(int value)
    {
        // Uses the row chosen for removal to decide which limit to set.
        var mutationType = mutationLimitsList.DataSource[selectedRemoveMutation];
        var mutationEnum = (MutationType) Enum.Parse(typeof(MutationType), mutationType);

        Rule.MutationLimits[mutationEnum] = value;
    }

    /// <summary>
    /// Runs when the list view updates an item, and rebinds that item's spinner to the row's
    /// mutation.
    /// </summary>
    private void UpdateMutationCount(int index, ListViewItem listViewItem)
    {
        var mutationItem = mutationLimitsList.DataSource[index];
        var mutationEnum = (MutationType) Enum.Parse(typeof(MutationType), mutationItem);

        var spinner = listViewItem.GetComponentInChildren<Spinner>();

        // Earlier listeners are dropped before Value is set, so neither this assignment nor an
        // older binding writes into another mutation's limit.
        spinner.onValueChangeInt.RemoveAllListeners();

        // A mutation without an entry shows 0.
        spinner.Value = Rule.MutationLimits.ContainsKey(mutationEnum) ? Rule.MutationLimits[mutationEnum] : 0;

        // The lambda captures this row's mutation, so later spinner changes update only its limit.
        spinner.onValueChangeInt.AddListener(value => Rule.MutationLimits[mutationEnum] = value);
    }

    private void SetSelectedMutation(int index)
    {
        selectedAddMutation = index;
    }

    private void AddMutation()
    {
        if (availableMutations.options.IsIndexValid(selectedAddMutation))
        {
            var mutationToAdd = availableMutations.options[selectedAddMutation].text;
            var mutationEnum = (MutationType) Enum.Parse(typeof(MutationType), mutationToAdd);

            // A mutation is added once, with a starting limit of 0, and its name is appended to
            // the list.
            if (!Rule.MutationLimits.ContainsKey(mutationEnum))
            {
                //remove option at index
                availableMutations.options.RemoveAt(selectedAddMutation);

                //add to rules
                Rule.MutationLimits.Add(mutationEnum, 0);

                //add to list
                mutationLimitsList.Add(mutationToAdd);
            }
        }

        // With no options left the caption is blanked, since RefreshMutationsMenu only acts on a
        // non-empty list.
        if (availableMutations.options.Count == 0)
        {
            availableMutations.captionText.text = "";
        }

        RefreshMutationsMenu();
    }

    private void RemoveMutation()
    {
        //abort if no valid mutation is selected
        if (selectedRemoveMutation < 0 || selectedRemoveMutation >= mutationLimitsList.DataSource.Count)
        {
            return;
        }
        
        var mutationType = mutationLimitsList.DataSource[selectedRemoveMutation];
        // Removal goes by key, parsed from the row text, so it does not depend on dictionary
        // order.
        var mutationEnum = (MutationType) Enum.Parse(typeof(MutationType), mutationType);

        Rule.MutationLimits.Remove(mutationEnum);

        mutationLimitsList.DataSource.RemoveAt(selectedRemoveMutation);

        RebuildMutationsList();
    }

    private void RebuildMutationsList()
    {
        availableMutations.options.Clear();

        for (var i = 0; i < allMutations.Length; i++)
        {
            var mutation = allMutations[i];

            // Only mutations without a limit entry are offered, in enum declaration order.
            if (!Rule.MutationLimits.ContainsKey(mutation))
            {
                if (i < availableMutations.options.Count)
                {
                    availableMutations.options[i].text = mutation.ToString();
                }
                else
                {
                    availableMutations.options.Add(new Dropdown.OptionData(mutation.ToString()));
                }
            }
        }

        RefreshMutationsMenu();
    }

    private void RefreshMutationsMenu()
    {
        if (availableMutations.options.Count > 0)
        {
            // Passing through -1 re-selects the first option after the options changed. The
            // caption and, via onValueChanged, selectedAddMutation then point at it.
            availableMutations.value = -1;
            availableMutations.value = 0;
        }
    }
}
