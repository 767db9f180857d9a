namespace BravaRex.Common
{
    /// <summary>
    /// The open handle to the ACPI driver.
    /// </summary>
    public class AcpiDriverWrapper : DriverWrapper, IAcpiDriverWrapper
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AcpiDriverWrapper"/> class and opens the device.
        /// </summary>
        public AcpiDriverWrapper() : base(@"\\.\Acpi")
        {
        }
    }
}
