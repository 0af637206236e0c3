// Stand-in for the Unity engine: logging, application and time, and the attributes the blox
// runtime uses. Not Unity itself; the console is Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        public static void Log(object message) { Application.Send(message, LogType.Log); }
        public static void Log(object message, Object context) { Application.Send(message, LogType.Log); }
        public static void LogWarning(object message) { Application.Send(message, LogType.Warning); }
        public static void LogWarning(object message, Object context) { Application.Send(message, LogType.Warning); }
        public static void LogError(object message) { Application.Send(message, LogType.Error); }
        public static void LogError(object message, Object context) { Application.Send(message, LogType.Error); }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>Every Debug message, as Unity's console receives it.</summary>
        public static event LogCallback logMessageReceived;

        /// <summary>The stand-in plays a built player, never the editor.</summary>
        public static bool isEditor { get { return false; } }

        internal static void Send(object message, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null) handler(message == null ? "Null" : message.ToString(), "", type);
        }
    }

    public static class Time
    {
        /// <summary>Seconds of the frame being stepped, as handed to Engine.StepFrame.</summary>
        public static float deltaTime { get; internal set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }
}
