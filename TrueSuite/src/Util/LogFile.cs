/*
 * Formats each log call as one line with a timestamp, the managed thread id and the level name,
 * and appends it to TrueSuite.log. The path comes from the UserAppDataPath setting and is computed
 * once. All three LogLine overloads build their text and pass it to Write. Write serializes
 * appends through one lock and swallows any I/O error, so a failed write loses only that line.
 */
using System;
using System.IO;

namespace TrueSuite.Util
{
    /// <summary>
    /// Appends timestamped lines to TrueSuite.log in the user's application data folder.
    /// Logging never throws to the caller.
    /// </summary>
    internal static class LogFile
    {
        public enum LogLevel
        {
            LogLevel_Fatal,
            LogLevel_Error,
            LogLevel_Information,
            LogLevel_Trace
        }

        private static readonly object _lock = new object();
        private static readonly string _path = Path.Combine(TrueSuite.Properties.Settings.Default.UserAppDataPath, "TrueSuite.log");

        public static void LogLine(LogLevel level, string msg)
        {
            Write(level, msg);
        }

        public static void LogLine(LogLevel level, string module, string msg)
        {
            Write(level, module + ": " + msg);
        }

        public static void LogLine(LogLevel level, string module, string msg, Exception ex)
        {
            Write(level, module + ": " + msg + Environment.NewLine + ex);
        }

        private static void Write(LogLevel level, string text)
        {
            // Substring(9) strips the nine-character "LogLevel_" prefix that every level shares,
            // so LogLevel_Error prints as "Error". A new level must keep that prefix.
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2} {3}", DateTime.Now,
                                        Environment.CurrentManagedThreadId, level.ToString().Substring(9), text);
            lock (_lock)
            {
                try
                {
                    File.AppendAllText(_path, line + Environment.NewLine);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
