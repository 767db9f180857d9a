namespace BravaRex.Common.Interfaces
{
    using System.Diagnostics;
    using System.IO;

    /// <summary>
    /// Starts programs directly as the current user, without a shell and without a window.
    /// </summary>
    public class ProcessLaunchLibrary : IProcessLaunchLibrary
    {
        /// <inheritdoc />
        public Process LaunchDeelevatedProcess(string path, string arguments)
        {
            var startInfo = new ProcessStartInfo(path, arguments ?? string.Empty)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                WorkingDirectory = Path.GetDirectoryName(Path.GetFullPath(path)),
            };
            Log.LogInformation("Launching {0} {1}", path, arguments);
            return Process.Start(startInfo);
        }
    }
}
