// Stand-in for UnityEngine.Debug: logs to stderr; errors are also kept in Host.Errors.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) { Host.Errors.Add("" + message); Console.Error.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) { Host.Errors.Add(exception.ToString()); Console.Error.WriteLine("Exception: " + exception); }
        /// <summary>
        /// DrawLine draws nothing in this stub, unlike Unity, which shows the line in the Scene
        /// view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void ClearDeveloperConsole() { }
    }
}
