/*
 * Writes timestamped, levelled lines to one log file whose path is the entry assembly's location
 * with its extension changed to .log, or this library's location when there is no entry assembly.
 * Every public method funnels into Write, which takes one lock so that appends from different
 * threads do not interleave.
 */
using System;
using System.IO;
using System.Reflection;

namespace EVDEFEN.GDR.Common
{
    /// <summary>
    /// Appends lines to a log file beside the running program, named after it.
    /// </summary>
    public static class LogManager
    {
        private static readonly string path = Path.ChangeExtension((Assembly.GetEntryAssembly() ?? typeof(LogManager).Assembly).Location, ".log");
        private static readonly object sync = new object();

        public static void Log(string message) => Write("INFO", message);

        public static void LogDebug(string message) => Write("DEBUG", message);

        public static void LogError(string message) => Write("ERROR", message);

        public static void LogError(string message, Exception ex) => Write("ERROR", message + " " + ex);

        private static void Write(string level, string message)
        {
            lock (sync)
            {
                // Each line holds the local time to the millisecond, the level, then the message;
                // the exception overload's message already carries the exception's text.
                File.AppendAllText(path, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {message}{Environment.NewLine}");
            }
        }
    }
}
