// Stand-in for Unity's engine services: UnityEngine.Debug, Application, Screen, Input, SystemInfo, the
// LogType and SystemLanguage enums and the script attributes. Host-settable values stand for the device.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Unity's LogType also has Assert after Error, so Warning, Log and Exception are 1, 2 and 3
    /// here, one below Unity's values.
    /// </summary>
    public enum LogType { Error, Warning, Log, Exception }

    public enum SystemLanguage { Chinese, English, Japanese, ChineseSimplified, ChineseTraditional, Unknown }

    /// <summary>Each log writes one line to Console.Out and raises Application.logMessageReceived
    /// (on the loop thread; a log from another thread is raised there on the next frame).</summary>
    public static class Debug
    {
        /// <summary>
        /// Log gives logMessageReceived an empty stack trace, where Unity by default passes a
        /// script stack trace for Log messages too.
        /// </summary>
        public static void Log(object message) => Write(LogType.Log, message, "");
        public static void LogWarning(object message) => Write(LogType.Warning, message, Trace());
        public static void LogError(object message) => Write(LogType.Error, message, Trace());

        /// <summary>condition = "Type: message", stackTrace = the exception's, type Exception.</summary>
        public static void LogException(Exception exception) =>
            Write(LogType.Exception, $"{exception.GetType().Name}: {exception.Message}", exception.StackTrace ?? "");

        static string Trace() => new System.Diagnostics.StackTrace(2, true).ToString();

        static void Write(LogType type, object message, string stackTrace)
        {
            string text = message?.ToString() ?? "Null";
            Console.Out.WriteLine(type == LogType.Log ? text : $"{type}: {text}");
            if (Environment.CurrentManagedThreadId == EngineLoop.MainThreadId)
                Application.Raise(text, stackTrace, type);
            else
                EngineLoop.Post(() => Application.Raise(text, stackTrace, type));
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>Set by Quit().</summary>
        public static bool isQuitting;

        /// <summary>Every URL passed to OpenURL, in order.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-persistent");
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Quit only sets isQuitting and everything keeps running, where Unity's Quit closes the
        /// player.
        /// </summary>
        public static void Quit() => isQuitting = true;
        /// <summary>
        /// Nothing is opened and the URL is only recorded, where Unity hands it to the system.
        /// </summary>
        public static void OpenURL(string url) => OpenedURLs.Add(url);

        internal static void ClearLogHandlers() => logMessageReceived = null;

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            var handlers = logMessageReceived;
            if (handlers == null)
                return;
            foreach (LogCallback h in handlers.GetInvocationList())
                try
                {
                    h(condition, stackTrace, type);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine($"logMessageReceived handler failed: {e}");
                }
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; set; } = "stand-in-device-0001";
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }
}
