namespace BravaRex.HardwareServices.SystemSimulator
{
    /// <summary>
    /// One row of an [ACPIMONITORING...] section: a sensor and its fixed value, or the range a simulated value is drawn from.
    /// </summary>
    public class RawAcpiMonitor
    {
        /// <summary>
        /// Gets or sets the usage id.
        /// </summary>
        public uint UsageId { get; set; }

        /// <summary>
        /// Gets or sets the unique id.
        /// </summary>
        public uint UniqueId { get; set; }

        /// <summary>
        /// Gets or sets the fixed value.
        /// </summary>
        public uint CurrentValue { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the value is drawn at random.
        /// </summary>
        public bool SimulateMonitor { get; set; }

        /// <summary>
        /// Gets or sets the lowest drawn value.
        /// </summary>
        public uint SimulationMin { get; set; }

        /// <summary>
        /// Gets or sets the bound above the drawn values.
        /// </summary>
        public uint SimulationMax { get; set; }
    }
}
