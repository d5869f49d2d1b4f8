// Stand-in for the Unity engine (headless): Debug, writing the log to the console.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(string level, object message, Object context)
        {
            // The context object's name is appended in brackets; Unity leaves the message as it is
            // and uses the context only to point at the object.
            string text = (message == null ? "Null" : message.ToString()) + (ReferenceEquals(context, null) ? "" : " [" + context.name + "]");
            if (level == null) Console.Out.WriteLine(text);
            else Console.Error.WriteLine(level + ": " + text);
        }

        public static void Log(object message) { Write(null, message, null); }
        public static void LogWarning(object message) { Write("Warning", message, null); }
        public static void LogError(object message) { Write("Error", message, null); }
        public static void LogError(object message, Object context) { Write("Error", message, context); }
        public static void LogException(Exception exception) { Write("Exception", exception, null); }
        public static void LogException(Exception exception, Object context) { Write("Exception", exception, context); }
        public static void LogFormat(string format, params object[] args) { Write(null, string.Format(format, args), null); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning", string.Format(format, args), null); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error", string.Format(format, args), null); }

        // Nothing is drawn headless: the scene view that shows debug lines does not exist.
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }
}
