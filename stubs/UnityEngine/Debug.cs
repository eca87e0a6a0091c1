// Stand-in for UnityEngine.Debug: messages go to standard error, or to the file named by UNITY_LOG_FILE.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object s_Lock = new object();

        static void Write(string level, object message)
        {
            string line = level + (message == null ? "Null" : message.ToString());
            lock (s_Lock)
            {
                string file = Environment.GetEnvironmentVariable("UNITY_LOG_FILE");
                if (string.IsNullOrEmpty(file)) Console.Error.WriteLine(line);
                else File.AppendAllText(file, line + Environment.NewLine);
            }
        }

        public static void Log(object message) { Write("", message); }
        /// <summary>
        /// The context object is ignored here, while in Unity it ties the message to that object in
        /// the Editor's Console.
        /// </summary>
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
    }
}
