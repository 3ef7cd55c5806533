// Stand-in for the Unity engine: Time, a deterministic clock advanced by the player loop by 1/60 s each frame.
namespace UnityEngine
{
    public static class Time
    {
        internal const double FrameDuration = 1.0 / 60.0;
        internal const double Epsilon = 1e-6;

        internal static double s_Time;
        internal static double s_UnscaledTime;
        internal static double s_FixedTime;
        internal static double s_NextFixedTime;
        internal static double s_LevelLoadTime;
        internal static int s_FrameCount;
        internal static bool s_InFixedUpdate;
        private static float s_TimeScale = 1f;
        private static float s_FixedDeltaTime = 0.02f;
        private static float s_MaximumDeltaTime = 1f / 3f;

        public static float time => s_InFixedUpdate ? (float)s_FixedTime : (float)s_Time;

        public static float unscaledTime => (float)s_UnscaledTime;

        /// <summary>
        /// This moves only in 1/60 s steps with the frame count, like unscaledTime; Unity's value
        /// is wall-clock time and also changes within a frame.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_UnscaledTime;

        public static float timeSinceLevelLoad => (float)(s_Time - s_LevelLoadTime);

        public static float deltaTime => s_InFixedUpdate ? s_FixedDeltaTime : (float)FrameDuration * s_TimeScale;

        public static float unscaledDeltaTime => (float)FrameDuration;

        public static int frameCount => s_FrameCount;

        public static float timeScale
        {
            get => s_TimeScale;
            set => s_TimeScale = value < 0f ? 0f : value;
        }

        public static float fixedDeltaTime
        {
            get => s_FixedDeltaTime;
            set => s_FixedDeltaTime = value <= 0f ? 0.0001f : value;
        }

        public static float maximumDeltaTime
        {
            get => s_MaximumDeltaTime;
            set => s_MaximumDeltaTime = value;
        }

        internal static void Advance()
        {
            s_FrameCount++;
            s_UnscaledTime = s_FrameCount * FrameDuration;
            s_Time += FrameDuration * s_TimeScale;
        }

        internal static void ResetClock()
        {
            s_Time = 0;
            s_UnscaledTime = 0;
            s_FixedTime = 0;
            s_NextFixedTime = 0;
            s_LevelLoadTime = 0;
            s_FrameCount = 0;
            s_InFixedUpdate = false;
            s_TimeScale = 1f;
            s_FixedDeltaTime = 0.02f;
            s_MaximumDeltaTime = 1f / 3f;
        }
    }
}
