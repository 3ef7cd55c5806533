// Stand-in for the Unity engine: Debug, the log, written to the console one line per message.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// This stub always gives false. Unity gives true in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => false;

        private static string Text(object message) => message == null ? "Null" : message.ToString();

        public static void Log(object message) => Console.Out.WriteLine(Text(message));

        public static void Log(object message, Object context) => Log(message);

        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));

        public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + Text(message));

        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));

        public static void LogError(object message) => Console.Error.WriteLine("Error: " + Text(message));

        public static void LogError(object message, Object context) => LogError(message);

        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));

        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + (exception == null ? "Null" : exception.GetType().FullName + ": " + exception.Message + "\n" + exception.StackTrace));

        public static void LogException(Exception exception, Object context) => LogException(exception);
    }
}
