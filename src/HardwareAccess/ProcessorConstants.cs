namespace BravaRex.HardwareAccess
{
    /// <summary>
    /// What a processor supports and which market it is for, as the tuning rules ask.
    /// </summary>
    public class ProcessorConstants
    {
        /// <summary>Gets or sets a value indicating whether the processor is a server part.</summary>
        public bool IsServer { get; set; }

        // Nothing in this service version reads this fact from the processor, so it stays false.
        /// <summary>Gets or sets a value indicating whether each core has its own ratio limit.</summary>
        public bool SupportsPerCoreRatios { get; set; }

        /// <summary>Gets or sets a value indicating whether the favored cores have their own ratio.</summary>
        public bool SupportsFavoredCoreRatio { get; set; }

        // Nothing in this service version reads this fact from the processor, so it stays false.
        /// <summary>Gets or sets a value indicating whether each core has its own voltage.</summary>
        public bool SupportsPerCoreVoltage { get; set; }
    }
}
