// Stand-in for the Unity engine: QualitySettings, the chosen quality level and vertical sync (kept, not applied).
namespace UnityEngine
{
    public static class QualitySettings
    {
        private static int s_Level;

        public static int vSyncCount { get; set; } = 1;

        public static int GetQualityLevel() => s_Level;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => s_Level = index;

        internal static void ResetState()
        {
            s_Level = 0;
            vSyncCount = 1;
        }
    }
}
