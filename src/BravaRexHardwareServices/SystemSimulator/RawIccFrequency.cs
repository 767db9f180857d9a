namespace BravaRex.HardwareServices.SystemSimulator
{
    /// <summary>
    /// One [ICCSUPPORTEDFREQUENCIES] row: a frequency (Hz) a clock may run at when it is within the clock's range.
    /// </summary>
    public class RawIccFrequency
    {
        /// <summary>
        /// Gets or sets the frequency.
        /// </summary>
        public ulong Frequency { get; set; }
    }
}
