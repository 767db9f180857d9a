/*
 * Exposes processor and platform facts: family, model, platform id and constants, core counts,
 * microcode level, turbo bin count, and flags for engineering-sample, unlocked, turbo, EIST,
 * overclocking and other feature states. Initialize is a separate call from the getters.
 */
namespace BravaRex.HardwareAccess
{
    using BravaRex.Common;

    public interface IPlatformInformation
    {
        void Initialize();

        bool IsEngineeringSample { get; }

        bool IsUnlockedPart { get; }

        bool IsTurboCapable { get; }

        bool EistIsEnabled { get; }

        bool TurboIsEnabled { get; }

        bool OverclockingIsEnabled { get; }

        bool IsConfigTdpSupported { get; }

        bool IsMemoryRatioMultiplierSupported { get; }

        bool IsEdRamEnabled { get; }

        ProcessorFamily ProcessorFamily { get; }

        ProcessorModel ProcessorModel { get; }

        /// <summary>
        /// Gets the platform id the processor reports.
        /// </summary>
        ulong ProcessorPlatformId { get; }

        /// <summary>
        /// Gets what the processor supports and which market it is for.
        /// </summary>
        ProcessorConstants ProcessorConstants { get; }

        /// <summary>
        /// Physical and logical core counts are reported separately.
        /// </summary>
        uint NumPhysicalCpuCores { get; }

        uint NumLogicalCpuCores { get; }

        int NumAllowedOCTurboBins { get; }

        uint MaxCoreSupported { get; }

        int MicrocodeUpdate { get; }

        /// <summary>
        /// These last six flags have setters as well as getters, so code other than the implementer
        /// can change them; every other property here is read-only.
        /// </summary>
        bool FavoredCoreSupported { get; set; }

        bool HwpEnabled { get; set; }

        bool IsPerCoreVoltageEnabled { get; set; }

        bool IsRealTimeMemoryEnabled { get; set; }

        bool IsRealTimeMemoryMMIOEnabled { get; set; }

        bool TVBMsrData { get; set; }
    }
}
