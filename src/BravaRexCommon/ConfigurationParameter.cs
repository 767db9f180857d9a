namespace BravaRex.Common
{
    /// <summary>
    /// A named value handed to the initialization methods of a library.
    /// </summary>
    public class ConfigurationParameter
    {
        /// <summary>Gets or sets the library the value is for; null for every library.</summary>
        public string LibraryName { get; set; }

        /// <summary>Gets or sets the name of the parameter.</summary>
        public string ParameterName { get; set; }

        /// <summary>Gets or sets the value of the parameter.</summary>
        public object ParameterValue { get; set; }
    }
}
