/*
 * Turns the character selection manager off while the pointer is over this object's collider and
 * back on when the pointer leaves. Nothing happens if no manager instance exists.
 */
using UnityEngine;

public class PreventCharacterClick : BaseComponent
{
    public void OnMouseOver()
    {
        if (CharacterSelectionManager.HasInstance())
        {
            CharacterSelectionManager.Instance.SetActive(false);
        }
    }

    public void OnMouseEnter()
    {
        if (CharacterSelectionManager.HasInstance())
        {
            CharacterSelectionManager.Instance.SetActive(false);
        }
    }

    private void OnMouseExit()
    {
        if (CharacterSelectionManager.HasInstance())
        {
            CharacterSelectionManager.Instance.SetActive(true);
        }
    }
}
