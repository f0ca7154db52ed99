// Stands in for UnityEngine.Debug and LogType: one line per message on standard output.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's LogType also has Assert = 1, which is missing here.
    /// </summary>
    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message, null); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
        public static void LogError(object message) { Write(LogType.Error, message, null); }
        public static void LogException(Exception exception) { LogException(exception, null); }

        /// <summary>
        /// The context is ignored here, while Unity uses it to tie the message to that object.
        /// </summary>
        public static void LogException(Exception exception, Object context)
        {
            string[] lines = exception.ToString().Replace("\r", "").Split('\n');
            string trace = string.Join("\n", Array.FindAll(lines, l => l.StartsWith("   at ") && !l.Contains(" System.Reflection.") && !l.Contains("InvokeStub_")));
            Write(LogType.Exception, string.Join(" ", Array.FindAll(lines, l => !l.StartsWith("   "))), trace);
        }

        static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            string line = "[" + type + "] " + OneLine(text);
            if (type == LogType.Exception && stackTrace.Length > 0) line += " | " + OneLine(stackTrace.Trim());
            Console.Out.WriteLine(line);
        }

        static string OneLine(string s)
        {
            return s.Replace("\r\n", "\n").Replace('\r', '\n').Replace("\n", " | ");
        }
    }
}
