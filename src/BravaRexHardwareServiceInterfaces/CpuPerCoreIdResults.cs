using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Defines a structure used to retrieve data from cpuid with a per core affinity.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Struct is not compared")]
    [SuppressMessage("Microsoft.Portability", "CA1900:ValueTypeFieldsShouldBePortable", MessageId = "CpuInfo", Justification = "Item doesn't need to be portable")]
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct CpuPerCoreIdResults
    {
        /// <summary>
        /// Gets affinity of core.
        /// </summary>
        [FieldOffset(0)]
        public ulong Affinity;

        /// <summary>
        /// Gets cpuid information.
        /// </summary>
        [FieldOffset(8)]
        public CpuPerCoreInfo[] CpuInfo;
    }
}
