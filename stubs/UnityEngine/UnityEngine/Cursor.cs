// Stand-in for the Unity engine: Cursor, the mouse cursor's image, visibility and lock state (kept, never shown).
namespace UnityEngine
{
    public enum CursorMode
    {
        Auto = 0,
        ForceSoftware = 1
    }

    public class Cursor
    {
        public static bool visible { get; set; } = true;
        internal static Texture2D Texture { get; private set; }
        internal static Vector2 Hotspot { get; private set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Texture = texture;
            Hotspot = hotspot;
        }
    }
}
