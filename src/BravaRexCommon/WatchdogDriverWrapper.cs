namespace BravaRex.Common
{
    /// <summary>
    /// The open handle to the PCH watchdog driver.
    /// </summary>
    public class WatchdogDriverWrapper : DriverWrapper
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WatchdogDriverWrapper"/> class and opens the device.
        /// </summary>
        public WatchdogDriverWrapper() : base(@"\\.\IccWdt")
        {
        }
    }
}
