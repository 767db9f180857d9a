namespace BravaRex.Common
{
    using System.Reflection;

    /// <summary>
    /// The version that the service reports for itself and its clients.
    /// </summary>
    public static class VersionInformation
    {
        /// <summary>
        /// Gets the version of this assembly.
        /// </summary>
        public static string Version
        {
            get { return typeof(VersionInformation).Assembly.GetName().Version.ToString(); }
        }
    }
}
