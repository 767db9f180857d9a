namespace BravaRex.Common
{
    /// <summary>
    /// The open handle to the BIOS/MSR driver.
    /// </summary>
    public class MsrDriverWrapper : DriverWrapper, IMsrDriverWrapper
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MsrDriverWrapper"/> class and opens the device.
        /// </summary>
        public MsrDriverWrapper() : base(@"\\.\IocBios")
        {
        }
    }
}
