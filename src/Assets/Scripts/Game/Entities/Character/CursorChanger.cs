/*
 * Swaps the cursor while hovered and restores the one seen at enter; the hovered flag makes
 * repeated enter or exit calls do nothing.
 */
using UnityEngine;

public class CursorChanger : BaseComponent
{
    [SerializeField]
    private Texture2D cursor;
    [SerializeField]
    private Vector2 hotspot;

    private Texture2D previousCursor;
    private bool hovered;

    public void MouseEnter()
    {
        if (hovered)
        {
            return;
        }
        hovered = true;
        // Saved before replacing so MouseExit can put it back.
        previousCursor = CursorManager.GetCursor();
        CursorManager.SetCursor(cursor, hotspot);
    }

    public void MouseExit()
    {
        if (!hovered)
        {
            return;
        }
        hovered = false;
        CursorManager.SetCursor(previousCursor);
    }
}
