namespace BravaRex.Common
{
    using System;
    using System.IO;

    /// <summary>
    /// The directories where the service keeps its data and logs; each is created when first read.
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
    }
}
