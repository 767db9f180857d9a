namespace BravaRex.Common
{
    using System;
    using System.Diagnostics;
    using System.Globalization;

    /// <summary>
    /// Writes the service side's log lines to the trace listeners, one line per message with a
    /// time stamp and a level tag.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Logs a critical message.
        /// </summary>
        /// <param name="message">The message, or a format string when arguments are given.</param>
        /// <param name="arguments">The format arguments.</param>
        public static void LogCritical(string message, params object[] arguments)
        {
            Write("!CRI", message, arguments);
        }

        /// <summary>
        /// Logs an exception as critical, after the message that tells what failed.
        /// </summary>
        /// <param name="ex">The exception.</param>
        /// <param name="message">The message.</param>
        public static void LogCritical(Exception ex, string message)
        {
            Write("!CRI", message);
            Write("!CRI", ex.ToString());
        }

        /// <summary>
        /// Logs an error message.
        /// </summary>
        /// <param name="message">The message, or a format string when arguments are given.</param>
        /// <param name="arguments">The format arguments.</param>
        public static void LogError(string message, params object[] arguments)
        {
            Write("!ERR", message, arguments);
        }

        /// <summary>
        /// Logs an exception as an error.
        /// </summary>
        /// <param name="ex">The exception.</param>
        public static void LogError(Exception ex)
        {
            Write("!ERR", ex.ToString());
        }

        /// <summary>
        /// Logs an exception as an error, after the message that tells what failed.
        /// </summary>
        /// <param name="ex">The exception.</param>
        /// <param name="message">The message.</param>
        public static void LogError(Exception ex, string message)
        {
            Write("!ERR", message);
            Write("!ERR", ex.ToString());
        }

        /// <summary>
        /// Logs a warning.
        /// </summary>
        /// <param name="message">The message, or a format string when arguments are given.</param>
        /// <param name="arguments">The format arguments.</param>
        public static void LogWarning(string message, params object[] arguments)
        {
            Write("WARN", message, arguments);
        }

        /// <summary>
        /// Logs an exception as a warning.
        /// </summary>
        /// <param name="ex">The exception.</param>
        public static void LogWarning(Exception ex)
        {
            Write("WARN", ex.ToString());
        }

        /// <summary>
        /// Logs an important message.
        /// </summary>
        /// <param name="message">The message, or a format string when arguments are given.</param>
        /// <param name="arguments">The format arguments.</param>
        public static void LogImportant(string message, params object[] arguments)
        {
            Write("IMP", message, arguments);
        }

        /// <summary>
        /// Logs an informational message.
        /// </summary>
        /// <param name="message">The message, or a format string when arguments are given.</param>
        /// <param name="arguments">The format arguments.</param>
        public static void LogInformation(string message, params object[] arguments)
        {
            Write("INFO", message, arguments);
        }

        private static void Write(string level, string message, params object[] arguments)
        {
            // A message without arguments is written as it is, so literal braces do not throw.
            string text = arguments == null || arguments.Length == 0 ? message : string.Format(CultureInfo.InvariantCulture, message, arguments);
            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0:yyyy/MM/dd-HH:mm:ss.FFFF}] {1}: {2}", DateTime.Now, level, text));
        }
    }
}
