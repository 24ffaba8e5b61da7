// Stand-in for UnityEngine.Debug (log lines go to standard error).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Write("", message, null); }

        public static void Log(object message, Object context) { Write("", message, context); }

        public static void LogWarning(object message) { Write("Warning: ", message, null); }

        public static void LogWarning(object message, Object context) { Write("Warning: ", message, context); }

        public static void LogError(object message) { Write("Error: ", message, null); }

        public static void LogError(object message, Object context) { Write("Error: ", message, context); }

        public static void LogException(Exception exception) { Write("Exception: ", exception, null); }

        private static void Write(string kind, object message, Object context)
        {
            string text = message == null ? "Null" : message.ToString();
            // The context's name is appended to the text; Unity instead links the message to the
            // object in the Editor.
            if (!ReferenceEquals(context, null)) text += " [" + context.name + "]";
            Console.Error.WriteLine(kind + text);
        }
    }
}
