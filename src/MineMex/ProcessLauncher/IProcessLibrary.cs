using System.Diagnostics;

namespace MineMex.ProcessLauncher
{
    /// <summary>
    /// Starts the programs the SDK runs, once they pass the trust check.
    /// </summary>
    public interface IProcessLibrary
    {
        /// <summary>
        /// Checks the program's signature and starts it.
        /// </summary>
        /// <param name="path">The program.</param>
        /// <param name="arguments">Its command line.</param>
        /// <returns>The started process.</returns>
        /// <exception cref="System.Security.SecurityException">The program is not signed as trusted.</exception>
        Process ValidateAndLaunchProcess(string path, string arguments);
    }
}
