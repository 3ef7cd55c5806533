// Stand-in for the Unity engine: Display, the monitors the player can show on (one 1920x1080 display).
namespace UnityEngine
{
    public class Display
    {
        public static Display[] displays = { new Display() };

        public int systemWidth => 1920;

        public int systemHeight => 1080;
    }
}
