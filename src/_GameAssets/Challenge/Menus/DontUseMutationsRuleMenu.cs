/*
 * Editor for DontUseMutationsRule. The dropdown offers every MutationType not yet avoided, and the
 * list view shows the avoided ones. Adding moves the selected option into both the list and
 * Rule.MutationsToAvoid; removing takes a row out of both and rebuilds the dropdown. The list and
 * MutationsToAvoid are filled and trimmed in the same order, so a list row index is also an index
 * into the rule.
 */
using System;
using System.Linq;
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

public class DontUseMutationsRuleMenu : ChallengeRuleMenu<DontUseMutationsRule>
{
    [SerializeField]
    private Dropdown availableMutations;

    [SerializeField]
    private Button addMutationButton;

    [SerializeField]
    private Button removeMutationButton;

    [SerializeField]
    private ListView mutationsToAvoidList;

    private readonly MutationType[] allMutations;
    private int selectedAddMutation;
    private int selectedRemoveMutation;

    public DontUseMutationsRuleMenu()
    {
        // Holds all enum values in declaration order and is used to rebuild the dropdown.
        allMutations = Enum.GetValues(typeof(MutationType)) as MutationType[];
    }

    protected override void Initialize()
    {
        availableMutations.onValueChanged.AddListener(SetSelectedMutation);
        addMutationButton.onClick.AddListener(AddMutation);
        removeMutationButton.onClick.AddListener(RemoveMutation);

        mutationsToAvoidList.OnSelect.AddListener(SelectMutationToRemove);

        //initialize dropdown box
        RebuildMutationsList();

        //initialize mutations list
        foreach (var mutationToAvoid in Rule.MutationsToAvoid)
        {
            mutationsToAvoidList.Add(mutationToAvoid.ToString());
        }
    }

    private void SelectMutationToRemove(int index, ListViewItem item)
    {
        selectedRemoveMutation = index;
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
            // Options hold enum names from ToString, so parsing the text gives the value back.
            var mutationEnum = (MutationType) Enum.Parse(typeof(MutationType), mutationToAdd);

            if (!Rule.MutationsToAvoid.Contains(mutationEnum))
            {
                //remove option at index
                availableMutations.options.RemoveAt(selectedAddMutation);

                //add to list
                mutationsToAvoidList.Add(mutationToAdd);

                //add to rules
                Rule.MutationsToAvoid.Add(mutationEnum);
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
        if (selectedRemoveMutation < 0 || selectedRemoveMutation >= mutationsToAvoidList.DataSource.Count)
        {
            return;
        }

        // Both removals use the same index, relying on the list and the rule staying in step:
        // removing row 1 of A, C drops C from each.
        Rule.MutationsToAvoid.RemoveAt(selectedRemoveMutation);

        mutationsToAvoidList.DataSource.RemoveAt(selectedRemoveMutation);

        RebuildMutationsList();
    }

    private void RebuildMutationsList()
    {
        availableMutations.options.Clear();

        for (var i = 0; i < allMutations.Length; i++)
        {
            var mutation = allMutations[i];

            // For values X, Y and Z with Y avoided, the options become X and Z.
            if (!Rule.MutationsToAvoid.Contains(mutation))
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
            // caption and, via the onValueChanged listener, selectedAddMutation then point at it.
            availableMutations.value = -1;
            availableMutations.value = 0;
        }
    }
}
