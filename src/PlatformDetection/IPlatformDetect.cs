namespace PlatformDetection
{
    /// <summary>
    /// Interface for describing Platform hardware information.
    /// </summary>
    public interface IPlatformDetect
    {
        /// <summary>
        /// Gets a value indicating whether IntelXTU is available for the current platform.
        /// </summary>
        bool IsXtuSupported { get; }

        /// <summary>
        /// Gets a value indicating whether integrated graphics are present.
        /// </summary>
        bool IsiGfxPresent { get; }

        /// <summary>
        /// Gets a value indicating whether a GT4 graphics device was detected.
        /// </summary>
        bool IsGt4Enable { get; }

        /// <summary>
        /// Type of platform (i.e. desktop/mobile)
        /// </summary>
        PlatformType TypeOfPlatform { get; }

        /// <summary>
        /// Gets the platform on the system.
        /// </summary>
        PlatformName Platform { get; }

        /// <summary>
        /// Gets the processor on the system.
        /// </summary>
        ProcessorName Processor { get; }

        /// <summary>
        /// Gets the system Memory architecture information.
        /// </summary>
        string MemoryInfoString { get; }

        /// <summary>
        /// Gets the Platform and Processor information.
        /// </summary>
        string PlatformInfoString { get; }

        /// <summary>
        /// Gets the Motherboard information.
        /// </summary>
        string MotherboardInfoString { get; }

        /// <summary>
        /// Gets the Processor/CPU information.
        /// </summary>
        string CpuInfoString { get; }
    }
}
