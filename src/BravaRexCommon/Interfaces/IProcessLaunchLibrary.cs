namespace BravaRex.Common.Interfaces
{
    using System.Diagnostics;

    /// <summary>
    /// Starts the external programs the client runs (stress tests, benchmarks).
    /// </summary>
    public interface IProcessLaunchLibrary
    {
        /// <summary>
        /// Starts a program with the caller's ordinary rights, not the elevated ones.
        /// </summary>
        /// <param name="path">The program.</param>
        /// <param name="arguments">Its command line.</param>
        /// <returns>The started process.</returns>
        Process LaunchDeelevatedProcess(string path, string arguments);
    }
}
