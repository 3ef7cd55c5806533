/*
 * Lets the level editor pick which character and which mutation a CharacterSpawnPoint spawns,
 * using two stored indexes. In edition mode OnCreate builds the display names, and
 * OverrideMemberUi binds both index fields to those names as pick lists. OnDeserialized turns the
 * stored indexes into the spawn's single spawnable object and its mutation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using C5;
using UnityEngine;
using SOLVAZO.LevelEditor;

/// <summary>
/// Ui overriden class that deals with UI to select a character between a list of characters to spawn.
/// </summary>
[SerializeInEditor(Name = "Character Chooser", InHierarchy = true)]
public class SpawnCharacterChooser : BaseComponent, IEditorOverride, IDeserializable
{
    [SerializeField]
    private CharacterSpawnPoint spawn;
    [SerializeField]
    private List<CharacterAsset> selectableCharacters;
    [SerializeField]
    private List<CharacterMutation> selectableMutations;

    /// <summary>
    /// Index into selectableCharacters that is applied to the spawn in OnDeserialized.
    /// </summary>
    [SerializeInEditor(Name = "Selected Character", InHierarchy = true)]
    private int selectedCharacter;
    /// <summary>
    /// Index into selectableMutations after OnDeserialized puts a null entry at position 0, so 0
    /// means no mutation.
    /// </summary>
    [SerializeInEditor(Name = "Selected Mutation", InHierarchy = true)]
    private int selectedMutation;

    private List<string> selectableCharacterNames;
    private List<string> selectableMutationNames;

    protected override void OnCreate()
    {
        // The name lists are built only in edition mode, because only the editor UI in
        // OverrideMemberUi reads them.
        if (Execution.SceneMode != Execution.Mode.Edition)
            return;

        if (selectableCharacters.Count > 0)
            selectableCharacterNames = selectableCharacters.Select(asset => asset.HierarchyName).ToList();
        // "None" comes first so each name lines up with the mutation list once null is inserted at
        // index 0. With mutations A and B, the names are None, A, B.
        selectableMutationNames = new List<string>() { "None" };
        if (selectableMutations.Count > 0)
            selectableMutationNames.AddRange(selectableMutations.Select(asset => asset.Type.ToString()).ToList());
        // The spawn starts with no mutation until OnDeserialized applies the stored selection.
        spawn.SpawnMutation = null;
    }

    public void OnDeserialized()
    {
        try
        {
            // This replaces the spawn's whole object list with the one chosen asset. An
            // out-of-range index throws before the assignment, so the list keeps its old value and
            // the index is reset to 0.
            if (selectableCharacters.Count > 0)
                spawn.SpawnableObjects = new List<CustomAssetObject>(){selectableCharacters[selectedCharacter]};
        }
        catch (ArgumentOutOfRangeException)
        {
            Debug.LogErrorFormat("Cannot select character @ index {0} in spawn from {1}.", selectedCharacter, gameObject.name);
            selectedCharacter = 0;
        }
        
        // Moves each mutation up by one so it matches the name list: with mutations A and B and
        // selectedMutation set to 2, the lookup returns B.
        if (selectableMutations.Count > 0)
            selectableMutations.Insert(0, null);
        try
        {
            // An invalid index gives the spawn no mutation rather than throwing.
            if (selectableMutations.Count > 0 && selectableMutations.IsIndexValid(selectedMutation))
                spawn.SpawnMutation = selectableMutations[selectedMutation];
            else
                spawn.SpawnMutation = null;
        }
        catch (ArgumentOutOfRangeException)
        {
            Debug.LogErrorFormat("Cannot select mutation @ index {0} in spawn from {1}.", selectedMutation, gameObject.name);
            selectedMutation = 0;
        }
    }

    public void OnGameObjectDeserialized()
    {
    }

    /// <summary>
    /// Returns true for both index members even when the list is empty and no binder is created,
    /// and false for every other member.
    /// </summary>
    public bool OverrideMemberUi(SelectionMenu selectionMenu, EditorComponent component, MemberInfo member)
    {
        switch (member.Name)
        {
            case "selectedCharacter":
                if (selectableCharacters.Count > 0)
                    selectionMenu.InstantiateCustomBinder(selectionMenu.CustomBinders.IntStringList)
                        .BindIndexListField(component, member, selectableCharacterNames);
                return true;
            case "selectedMutation":
                if (selectableMutations.Count > 0)
                    selectionMenu.InstantiateCustomBinder(selectionMenu.CustomBinders.IntStringList)
                        .BindIndexListField(component, member, selectableMutationNames);
                return true;
        }
        return false;
    }
}
