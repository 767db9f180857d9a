namespace BravaRex.HardwareServices
{
    /// <summary>
    /// The registered <see cref="INativeMethodsWrapper"/>; nothing in the service calls a member of it.
    /// </summary>
    public class NativeMethodsWrapper : INativeMethodsWrapper
    {
    }
}
