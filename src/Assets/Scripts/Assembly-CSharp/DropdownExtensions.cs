using UnityEngine.UI;

public static class DropdownExtensions
{
    public static void SelectItem(this Dropdown dropdown, int index)
    {
        dropdown.value = index;
    }

    /// <summary>
    /// Selects the first option with this text; nothing changes when none has it.
    /// </summary>
    public static void SelectItem(this Dropdown dropdown, string text)
    {
        int index = dropdown.options.FindIndex(option => option.text == text);
        if (index >= 0)
        {
            dropdown.value = index;
        }
    }
}
