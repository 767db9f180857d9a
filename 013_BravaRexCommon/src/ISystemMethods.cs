namespace BravaRex.Common
{
    /// <summary>
    /// Operating system actions the service takes.
    /// </summary>
    public interface ISystemMethods
    {
        /// <summary>
        /// Reboots the system.
        /// </summary>
        void Reboot();
    }
}
