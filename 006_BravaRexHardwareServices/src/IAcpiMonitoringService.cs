namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Defines an interface used to monitor sensor and fan controllers via ACPI.
    /// </summary>
    public interface IAcpiMonitoringService
    {
        /// <summary>
        /// Gets the sampling period value from BIOS
        /// </summary>
        /// <returns>sampling period data</returns>
        uint GetSamplingPeriod();
    }
}
