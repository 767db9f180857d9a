using PlatformDetection;

namespace BravaRex.HardwareServices.SystemSimulator
{
    /// <summary>
    /// The [PLATFORMDETECT] row: what platform detection reports.
    /// </summary>
    public class RawPlatformDetect
    {
        /// <summary>
        /// Gets or sets a value indicating whether the platform is supported.
        /// </summary>
        public bool IsXtuSupported { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether integrated graphics are present.
        /// </summary>
        public bool IsiGfxPresent { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether GT4 graphics are enabled.
        /// </summary>
        public bool IsGt4Enable { get; set; }

        /// <summary>
        /// Gets or sets the platform type.
        /// </summary>
        public PlatformType TypeOfPlatform { get; set; }

        /// <summary>
        /// Gets or sets the platform.
        /// </summary>
        public PlatformName Platform { get; set; }

        /// <summary>
        /// Gets or sets the processor.
        /// </summary>
        public ProcessorName Processor { get; set; }

        /// <summary>
        /// Gets or sets the memory description.
        /// </summary>
        public string MemoryInfoString { get; set; }

        /// <summary>
        /// Gets or sets the platform description.
        /// </summary>
        public string PlatformInfoString { get; set; }

        /// <summary>
        /// Gets or sets the motherboard description.
        /// </summary>
        public string MotherboardInfoString { get; set; }

        /// <summary>
        /// Gets or sets the processor description.
        /// </summary>
        public string CpuInfoString { get; set; }
    }
}
