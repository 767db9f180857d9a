using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

namespace IXVEVO.Omen.CommonLib
{
    /// <summary>
    /// Process, path and log helpers of the installer. Every program the installer starts (the
    /// firmware flash, schtasks, shutdown, the package installers) goes through RunProcess.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Path of the CheckWUSA script, relative to the installer's folder.
        /// </summary>
        public static string CheckWUSAEXE { get; set; }

        /// <summary>
        /// Runs a program hidden, waits for it and returns its exit code.
        /// </summary>
        public static int RunProcess(string fileName, string arguments)
        {
            var startInfo = new ProcessStartInfo(fileName, arguments) { UseShellExecute = false, CreateNoWindow = true };
            using (var process = Process.Start(startInfo))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>
        /// Tells whether the Task Scheduler holds a task of this name. Where schtasks cannot be
        /// started there is no Task Scheduler, and so no task.
        /// </summary>
        public static bool GetQueryTaskSchedulerResult(string taskName)
        {
            try
            {
                return RunProcess("schtasks", string.Format("/Query /TN \"{0}\"", taskName)) == 0;
            }
            catch (Win32Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Turns a path relative to the installer's folder into a full path.
        /// </summary>
        public static string GetPhysicalPath(string path)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
        }

        /// <summary>
        /// Appends a time-stamped line to the log file, creating its folder when missing.
        /// </summary>
        public static void Logger(string logPath, string message)
        {
            var folder = Path.GetDirectoryName(logPath);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }

            File.AppendAllText(logPath, string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}", DateTime.Now, message, Environment.NewLine));
        }

        /// <summary>
        /// Runs the CheckWUSA script, when the software list has one, with the check turned on or
        /// off.
        /// </summary>
        public static void SetCheckWUSA(bool check)
        {
            if (!string.IsNullOrEmpty(CheckWUSAEXE))
            {
                RunProcess(GetPhysicalPath(CheckWUSAEXE), check.ToString());
            }
        }
    }
}
