namespace BravaRex.Common
{
    /// <summary>
    /// Operating-system actions the service asks for.
    /// </summary>
    public interface ISystemMethods
    {
        /// <summary>
        /// Restarts the machine.
        /// </summary>
        void Reboot();
    }
}
