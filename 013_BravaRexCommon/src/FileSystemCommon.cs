namespace BravaRex.Common
{
    using System;
    using System.IO;

    /// <summary>
    /// The folders the service keeps its files in.
    /// </summary>
    public static class FileSystemCommon
    {
        /// <summary>
        /// Gets the folder of the service's data files, creating it when it is missing.
        /// </summary>
        public static string XtuDataDirectory
        {
            get
            {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ExtremeTuningUtility");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }
}
