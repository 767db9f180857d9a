/*
 * Queries about the processor: identity strings, core and memory counts, overclocking and turbo
 * capability, flags for enabled features, and per-core information through Cores. Counts are
 * unsigned, while turbo bins and the maximum memory values are signed ints. There are two
 * IsIntelSpeedOptimizerSupported overloads, and one of them takes an IsoType to ask about a
 * particular kind.
 */
using BravaRex.Common;
using System;
using System.Collections.Generic;

namespace MineMex.ServiceInfo
{
    public interface IProcessorInfo
    {
        string GetBrandString();
        bool IsIntelSpeedOptimizerSupported();

        bool IsIntelSpeedOptimizerSupported(BravaRex.Common.IsoType isoType);

        bool IsOptimizedProcessor();
        uint GetPhysicalCpuCoreCount();
        uint GetPhysicalCpuEfficientCoreCount();
        uint GetLogicalCpuCoreCount();
        uint GetMemoryChannelCount();
        uint GetMemoryFrequencyPointCount();
        int GetOverclockableTurboBins();
        bool IsSystemUnlocked();
        bool IsOverclockSupported();
        bool IsTurboBoostTechnologyEnabled();
        string GetCpuFeatureFlags();
        string GetSupportedCpuInstructions();
        Int64 GetMicrocodeUpdateVersion();
        bool IsIntegratedGraphicsPresent();
        string ProcessorFamily();
        string ProcessorModel();
        /// <summary>
        /// Returns a string, unlike GetOverclockableTurboBins, which returns an int.
        /// </summary>
        string NumAllowedOCTurboBins();
        bool TurboOverclockable();

        bool IsEistIsCapable();
        bool IsEistIsEnabled();
        bool IsTurboEnabled();
        bool IsProcessorGfxOCEnabled();
        bool IsProcessorIACoreOCEnabled();
        bool IsProcessorClrOCEnabled();
        bool IsFavoredCoreSupported();
        bool IsHwpEnabled();
        bool IsFIVRSupported();
        bool IsHybridArchitecture();
        bool IsAVXDisabled();
        bool IsAVX512Disabled();
        bool IsUnderVoltProtectionEnabled();
        bool IsClient();
        bool IsVFCurveSupported();
        int MaxMemoryFrequencyPoints();
        int MaxMemoryChannels();
        /// <summary>
        /// Marked obsolete, so callers are warned at build time but the member stays available.
        /// </summary>
        [Obsolete("FLL OC Mode no longer exists on Intel(R) platforms")]
        bool IsFllOcMode();
        IEnumerable<CoreInformation> Cores { get; }
    }
}
