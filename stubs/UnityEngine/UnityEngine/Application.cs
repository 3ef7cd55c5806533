// Stand-in for the Unity engine: Application, the running player (quit request, platform, data folders under one folder on this machine).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        internal static bool s_QuitRequested;
        private static string s_DataRoot;

        public static bool isPlaying => true;

        public static bool runInBackground { get; set; }

        public static int targetFrameRate { get; set; } = -1;

        public static RuntimePlatform platform =>
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer :
            OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        /// <summary>
        /// Unity puts these folders in places set by the OS and the build. Here both sit under
        /// DataRoot, and each read creates the folder.
        /// </summary>
        public static string persistentDataPath => Folder("persistent");

        public static string streamingAssetsPath => Folder(Path.Combine("Data", "StreamingAssets"));

        public static void SetDataRoot(string path)
        {
            s_DataRoot = path;
            PlayerPrefs.ResetState();
        }

        internal static string DataRoot
        {
            get
            {
                if (!string.IsNullOrEmpty(s_DataRoot))
                {
                    return s_DataRoot;
                }
                string fromEnvironment = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                return string.IsNullOrEmpty(fromEnvironment) ? Path.Combine(AppContext.BaseDirectory, "GameData") : fromEnvironment;
            }
        }

        private static string Folder(string relative)
        {
            string path = Path.Combine(DataRoot, relative);
            Directory.CreateDirectory(path);
            return path.Replace('\\', '/');
        }

        /// <summary>
        /// Any non-empty name passes here. Unity checks that the level is in the build.
        /// </summary>
        public static bool CanStreamedLevelBeLoaded(string levelName) => !string.IsNullOrEmpty(levelName);

        public static void Quit()
        {
            if (s_QuitRequested)
            {
                return;
            }
            s_QuitRequested = true;
            EngineState.SendApplicationQuit();
            PlayerPrefs.Save();
        }

        internal static void ResetState()
        {
            s_QuitRequested = false;
            s_DataRoot = null;
            targetFrameRate = -1;
            runInBackground = false;
        }
    }
}
