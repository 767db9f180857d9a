using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Defines a structure used to retrieve data from cpuid for a given core.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Struct is not compared")]
    [SuppressMessage("Microsoft.Portability", "CA1900:ValueTypeFieldsShouldBePortable", MessageId = "CpuInfoArray", Justification = "Item doesn't need to be portable")]
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct CpuPerCoreInfo
    {
        /// <summary>
        /// Gets CPUInfo 0 value.
        /// </summary>
        [FieldOffset(0)]
        public int CpuInfo0;

        /// <summary>
        /// Gets CPUInfo 1 value.
        /// </summary>
        [FieldOffset(4)]
        public int CpuInfo1;

        /// <summary>
        /// Gets CPUInfo 2 value.
        /// </summary>
        [FieldOffset(8)]
        public int CpuInfo2;

        /// <summary>
        /// Gets CPUInfo 3 value.
        /// </summary>
        [FieldOffset(12)]
        public int CpuInfo3;
    }
}
