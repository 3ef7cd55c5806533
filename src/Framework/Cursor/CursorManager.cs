/*
 * Keeps cursor visibility and the cursor icon in one place. Visibility changes are refused during
 * cutscene levels unless forced, and each change is mirrored into the selection gate. The icon is
 * pushed to Unity only when it differs from the cached one, and enum-based icons come from a
 * CursorsAsset loaded from Resources on first use.
 */
using UnityEngine;

public static class CursorManager
{
    private static Texture2D currentIcon;
    private static CursorsAsset cursorsAsset;

    public static void ShowCursor(bool show, bool force = false)
    {
        // A missing LevelSettings counts as "not a cutscene", so visibility can change.
        if (CanChange() || force)
        {
            Cursor.visible = show;
            CharacterSelectionManager.AllowSelection = show;
        }
    }

    private static bool CanChange()
    {
        return !LevelSettings.HasInstance() || LevelSettings.Instance.LevelType != LevelType.Cutscene;
    }

    public static void SetCursor(Texture2D icon = null, Vector2 hotspot = new Vector2(), CursorMode cursorMode = CursorMode.Auto)
    {
        // Only the texture is compared, so a call with the same icon and a different hotspot or
        // mode does nothing.
        if (currentIcon != icon)
        {
            currentIcon = icon;
            Cursor.SetCursor(icon, hotspot, cursorMode);
        }
    }

    public static void SetCursor(CursorType cursor, Vector2 hotspot = new Vector2(), CursorMode cursorMode = CursorMode.Auto)
    {
        LoadCursorAsset();
        SetCursor(cursorsAsset.Cursors[cursor], hotspot, cursorMode);
    }

    public static Texture2D GetCursor()
    {
        return currentIcon;
    }

    private static void LoadCursorAsset()
    {
        if (cursorsAsset == null)
        {
            cursorsAsset = Resources.Load<CursorsAsset>("Assets/CursorSprites");
        }
    }
}
