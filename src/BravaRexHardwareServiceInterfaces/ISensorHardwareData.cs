namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Defines an information structure for a sensor.
    /// </summary>
    public interface ISensorHardwareData
    {
        /// <summary>
        /// Gets the id of this sensor.
        /// </summary>
        uint MonitorId { get; }

        /// <summary>
        /// Gets the minimum value reported by this sensor.
        /// </summary>
        decimal Minimum { get; }

        /// <summary>
        /// Gets the maximum value reported by this sensor.
        /// </summary>
        decimal Maximum { get; }
    }
}
