namespace BravaRex.Common
{
    /// <summary>
    /// Describes a field of a model-specific register.
    /// </summary>
    public class MsrFieldInfo
    {
    }
}
