// Stand-in for UnityEngine.Debug: Log and LogWarning go to standard output, LogError and
// LogException to standard error; safe to call from any thread.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        internal static readonly object s_Lock = new object();

        public static void Log(object message)
        {
            Write(Console.Out, Text(message));
        }

        public static void LogWarning(object message)
        {
            Write(Console.Out, "Warning: " + Text(message));
        }

        public static void LogError(object message)
        {
            Write(Console.Error, "Error: " + Text(message) + Environment.NewLine + Environment.StackTrace);
        }

        public static void LogException(Exception exception)
        {
            Write(Console.Error, exception.ToString());
        }

        static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        internal static void Write(System.IO.TextWriter writer, string line)
        {
            lock (s_Lock)
            {
                writer.WriteLine(line);
                writer.Flush();
            }
        }
    }
}
