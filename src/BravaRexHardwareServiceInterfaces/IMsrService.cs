using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Defines the mapping of all operations that OC HW implementation
    /// must support.
    /// </summary>
    public interface IMsrService
    {
        /// <summary>
        /// MSR service version.
        /// </summary>
        string Version { get; }

        /// <summary>
        /// Read configuration data for specified MSR.
        /// </summary>
        /// <param name="address">The MSR address.</param>
        /// <returns>MSR data.</returns>
        ulong ReadRawMsr(ulong address);

        /// <summary>
        /// Get a Processor Information (CPUID).
        /// </summary>
        /// <param name="cpuInfoType">The eax value the driver should pass to CPUID.</param>
        /// <returns>An array of CPU information.</returns>
        List<uint> ReadCpuInfo(uint cpuInfoType);

        /// <summary>
        /// Get a Processor Information (CPUID).
        /// </summary>
        /// <param name="cpuFunctionInfoType">Function information of CPU.</param>
        /// <param name="cpuSubfunctionInfoType">Subfunction information of CPU.</param>
        /// <returns>An array of CPU information.</returns>
        List<uint> ReadCpuInfoRetrieve(uint cpuFunctionInfoType, uint cpuSubfunctionInfoType);

        /// <summary>
        /// Read CPUID on specific cores.
        /// </summary>
        /// <param name="affinity">Core affinity.</param>
        /// <param name="infoType"> CPUID register for the eax input value.</param>
        /// <param name="infoParam"> CPUID register for the ecx input value.</param>
        /// <returns>CPUID information for a particular core.</returns>
        CpuPerCoreIdResults ReadPerCoreCpuInfo(ulong affinity, int infoType, int infoParam);

        /// <summary>
        /// Write configuration data for specified MSR.
        /// </summary>
        /// <param name="address">The MSR address.</param>
        /// <param name="value">The configuration data to write.</param>
        /// <returns>Driver error code.</returns>
        uint WriteRawMsr(ulong address, ulong value);

        /// <summary>
        /// Read configuration data for specified MSR on several logical cores.
        /// </summary>
        /// <param name="input">Configuration data for specified MSR.</param>
        /// <returns>MSR value and timestamp.</returns>
        MsrMultiCoreReadOutput ReadRawMultiCoreMsr(byte[] input);

        /// <summary>
        /// Write configuration data for specified MSRs.
        /// </summary>
        /// <param name="address">The MSR address.</param>
        /// <param name="affinity">Core affinity.</param>
        /// <param name="andMask">The configuration mask to write 1:MSR value must be 0 0:MSR value must be 1.</param>
        /// <param name="dataOrMask">The configuration data mask 1:Bitfield must be 1 0:Bitfield value won't change.</param>
        /// <returns>Driver error code.</returns>
        uint WriteRawMultiCoreMsr(
            uint address,
            ulong affinity,
            ulong andMask,
            ulong dataOrMask);
    }
}
