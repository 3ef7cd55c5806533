/*
 * Property attribute with a PlayModeOnly flag that stays false unless the constructor is given
 * true.
 */
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute
{
    public ReadOnlyAttribute(bool playModeOnly = false)
    {
        PlayModeOnly = playModeOnly;
    }

    public bool PlayModeOnly { get; private set; }
}
