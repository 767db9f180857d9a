namespace BravaRex.Common
{
    /// <summary>
    /// A hardware monitor as a device reports it, with the range of its readings.
    /// </summary>
    public class HardwareMonitorData
    {
        /// <summary>Gets or sets the monitor id.</summary>
        public uint MonitorId { get; set; }

        /// <summary>Gets or sets the smallest reading.</summary>
        public decimal Minimum { get; set; }

        /// <summary>Gets or sets the largest reading.</summary>
        public decimal Maximum { get; set; }
    }
}
