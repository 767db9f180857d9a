namespace BravaRex.Common
{
    /// <summary>
    /// One named setting handed to the core server's initialization.
    /// </summary>
    public class ConfigurationParameter
    {
    }
}
