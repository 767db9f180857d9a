namespace BravaRex.HardwareServices
{
    /// <summary>
    /// The native methods the services share, registered for those that resolve it.
    /// </summary>
    public interface INativeMethodsWrapper
    {
    }
}
