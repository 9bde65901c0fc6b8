// Stand-in for Unity's Debug: messages go to the console (errors and exceptions to standard
// error) and to Application.logMessageReceived, as in a Unity player's log.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception,
    }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);

        /// <summary>
        /// The context is dropped here; in Unity it only picks the object that the Editor
        /// highlights when the console message is clicked.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);

        public static void LogWarning(object message) => Write(LogType.Warning, message);

        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);

        public static void LogError(object message) => Write(LogType.Error, message);

        public static void LogError(object message, Object context) => Write(LogType.Error, message);

        public static void LogException(Exception exception) => LogException(exception, null);

        public static void LogException(Exception exception, Object context) =>
            Write(LogType.Exception, $"{exception.GetType().Name}: {exception.Message}", exception.StackTrace);

        private static void Write(LogType type, object message, string stackTrace = "")
        {
            var text = message?.ToString() ?? "Null";
            if (type == LogType.Log) Console.Out.WriteLine(text);
            else Console.Error.WriteLine(string.IsNullOrEmpty(stackTrace) ? $"[{type}] {text}" : $"[{type}] {text}\n{stackTrace}");
            Application.RaiseLog(text, stackTrace, type);
        }
    }
}
