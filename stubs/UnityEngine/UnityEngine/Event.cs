// Stand-in for the Unity engine: Event, the current immediate-mode GUI event, which a host may set.
namespace UnityEngine
{
    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        MouseMove = 2,
        MouseDrag = 3,
        KeyDown = 4,
        KeyUp = 5,
        ScrollWheel = 6,
        Repaint = 7,
        Layout = 8,
        Ignore = 11,
        Used = 12
    }

    public sealed class Event
    {
        private static Event s_Current = new Event { type = EventType.Layout };

        public static Event current
        {
            get { return s_Current; }
            // Null becomes a new Layout event, so current never returns null, unlike Unity outside
            // OnGUI.
            set { s_Current = value ?? new Event { type = EventType.Layout }; }
        }

        public EventType type { get; set; }
        public Vector2 mousePosition { get; set; }
        public Vector2 delta { get; set; }
        public KeyCode keyCode { get; set; }

        public bool isKey => type == EventType.KeyDown || type == EventType.KeyUp;
    }
}
