/*
 * Adds or removes a GameObject from CharacterSelectionManager's ignore list by passing true or
 * false to IgnoreSelection.
 */
using UnityEngine;

public class IgnoreCharacterSelection : BaseComponent
{
	public void AddToIgnoreList(GameObject go)
	{
		ComponentSingleton<CharacterSelectionManager>.Instance.IgnoreSelection(go, true);
	}

	public void RemoveFromIgnoreList(GameObject go)
	{
		ComponentSingleton<CharacterSelectionManager>.Instance.IgnoreSelection(go, false);
	}
}
