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

        /// <summary>
        /// Gets the serialized temperature sensor data.
        /// </summary>
        /// <returns>The monitor data buffer.</returns>
        byte[] GetTemperatureSensorData();

        /// <summary>
        /// Gets the serialized voltage sensor data.
        /// </summary>
        /// <returns>The monitor data buffer.</returns>
        byte[] GetVoltageSensorData();

        /// <summary>
        /// Gets the serialized fan sensor data.
        /// </summary>
        /// <returns>The monitor data buffer.</returns>
        byte[] GetFanSensorData();
    }
}
