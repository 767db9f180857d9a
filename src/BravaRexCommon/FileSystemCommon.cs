namespace BravaRex.Common
{
    using System;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// The program's directories, and the search for the programs it starts.
    /// </summary>
    public static class FileSystemCommon
    {
        /// <summary>
        /// Gets the directory for the service's data files (common application data on Windows,
        /// the user's local application data elsewhere, where the common one is not writable).
        /// </summary>
        public static string XtuDataDirectory
        {
            get
            {
                var root = Environment.GetFolderPath(Environment.OSVersion.Platform == PlatformID.Unix ? Environment.SpecialFolder.LocalApplicationData : Environment.SpecialFolder.CommonApplicationData);
                return Directory.CreateDirectory(Path.Combine(root, "BravaRex")).FullName;
            }
        }

        /// <summary>
        /// Gets the directory for the service's log data.
        /// </summary>
        public static string XtuLogDataDirectory
        {
            get { return Directory.CreateDirectory(Path.Combine(XtuDataDirectory, "Logs")).FullName; }
        }

        /// <summary>
        /// Gets the installation directory.
        /// </summary>
        public static string XtuProgramFilesDirectory
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "ExtremeTuningUtility"); }
        }

        /// <summary>
        /// Gets the directory of the installed service.
        /// </summary>
        public static string XtuProgramFilesServiceDirectory
        {
            get { return Path.Combine(XtuProgramFilesDirectory, "Service"); }
        }

        /// <summary>
        /// Gets the directory for temporary files; it is created when missing.
        /// </summary>
        public static string XtuTempDirectory
        {
            get { return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "XTU")).FullName; }
        }

        /// <summary>
        /// Finds a program beside the running program, in the installation directories or on the
        /// PATH.
        /// </summary>
        /// <param name="fileName">The program's file name.</param>
        /// <returns>Its full path.</returns>
        /// <exception cref="FileNotFoundException">No directory holds it.</exception>
        public static string SearchBinaryDirs(string fileName)
        {
            var dirs = new[] { AppDomain.CurrentDomain.BaseDirectory, Path.GetDirectoryName(typeof(FileSystemCommon).Assembly.Location), XtuProgramFilesDirectory, XtuProgramFilesServiceDirectory }
                .Concat((Environment.GetEnvironmentVariable("PATH") ?? string.Empty).Split(Path.PathSeparator));
            string found = dirs.Where(d => !string.IsNullOrEmpty(d)).Select(d => Path.Combine(d, fileName)).FirstOrDefault(File.Exists);
            if (found == null)
            {
                throw new FileNotFoundException("Binary not found: " + fileName, fileName);
            }

            return found;
        }
    }
}
