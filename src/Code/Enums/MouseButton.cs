/*
 * Left is 0, Right is 1 and Middle is 2, in declaration order.
 */
using UnityEngine;

[System.Flags]
public enum MouseButton
{
    Left = 0,
    Right,
    Middle
}
