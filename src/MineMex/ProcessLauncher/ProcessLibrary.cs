/*
 * Starts a program only after its file passes a signature check: the file is opened, verified,
 * closed, and then started through LaunchDeelevatedProcess.
 */
using BravaRex.Common.Interfaces;
using System.Diagnostics;
using System.IO;
using System.Security;

namespace MineMex.ProcessLauncher
{
    /// <summary>
    /// Starts a program only when SoftwareTrustVerification finds it signed.
    /// </summary>
    public class ProcessLibrary : IProcessLibrary
    {
        private readonly IProcessLaunchLibrary launcher = new ProcessLaunchLibrary();

        /// <inheritdoc />
        public Process ValidateAndLaunchProcess(string path, string arguments)
        {
            // The file stays open only for the check; a missing or unreadable path throws from
            // File.OpenRead before anything starts.
            using (FileStream file = File.OpenRead(path))
            {
                if (!new SoftwareTrustVerification.SoftwareTrustVerification().VerifyFileSignature(file))
                {
                    throw new SecurityException("Refusing to start an unsigned program: " + path);
                }
            }

            return this.launcher.LaunchDeelevatedProcess(path, arguments);
        }
    }
}
