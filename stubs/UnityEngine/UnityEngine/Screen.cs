// Stand-in for the Unity engine: Screen, the player window's size and mode (1920x1080 full screen by default; nothing is drawn).
namespace UnityEngine
{
    public static class Screen
    {
        private static readonly Resolution[] s_Resolutions =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 }
        };

        private static int s_Width;
        private static int s_Height;
        private static int s_RefreshRate;
        private static FullScreenMode s_Mode;

        static Screen()
        {
            ResetState();
        }

        public static int width => s_Width;

        public static int height => s_Height;

        public static Resolution[] resolutions => (Resolution[])s_Resolutions.Clone();

        public static Resolution currentResolution => new Resolution { width = s_Width, height = s_Height, refreshRate = s_RefreshRate };

        public static bool fullScreen
        {
            get => s_Mode != FullScreenMode.Windowed;
            set => s_Mode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
        }

        public static void SetResolution(int width, int height, bool fullscreen) => SetResolution(width, height, fullscreen, 0);

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            // The size changes at once here, whereas Unity applies a resolution switch only when
            // the current frame finishes, so until then width and height still give the old
            // values.
            s_Width = width;
            s_Height = height;
            s_RefreshRate = preferredRefreshRate > 0 ? preferredRefreshRate : 60;
            fullScreen = fullscreen;
        }

        internal static void ResetState()
        {
            s_Width = 1920;
            s_Height = 1080;
            s_RefreshRate = 60;
            s_Mode = FullScreenMode.FullScreenWindow;
        }
    }
}
