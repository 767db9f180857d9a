namespace BravaRex.HardwareServices.SystemSimulator
{
    /// <summary>
    /// One [ICCINPUT] row: a clock, its use, its frequency range and its current frequency (Hz).
    /// </summary>
    public class RawIccInput
    {
        /// <summary>
        /// Gets or sets the clock id.
        /// </summary>
        public uint ClockId { get; set; }

        /// <summary>
        /// Gets or sets the clock use.
        /// </summary>
        public IccClockUsage Usage { get; set; }

        /// <summary>
        /// Gets or sets the lowest frequency.
        /// </summary>
        public ulong MinimumFrequency { get; set; }

        /// <summary>
        /// Gets or sets the highest frequency.
        /// </summary>
        public ulong MaximumFrequency { get; set; }

        /// <summary>
        /// Gets or sets the current frequency.
        /// </summary>
        public ulong CurrentFrequency { get; set; }
    }
}
