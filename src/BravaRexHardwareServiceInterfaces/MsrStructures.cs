using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Defines MSR input structure for reads on several cores.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    [SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Struct is not compared")]
    [SuppressMessage("Microsoft.Portability", "CA1900:ValueTypeFieldsShouldBePortable", MessageId = "Msr0", Justification = "Item doesn't need to be portable")]
    [SuppressMessage("Microsoft.Portability", "CA1900:ValueTypeFieldsShouldBePortable", MessageId = "Msr1", Justification = "Item doesn't need to be portable")]
    [SuppressMessage("Microsoft.Portability", "CA1900:ValueTypeFieldsShouldBePortable", MessageId = "Msr2", Justification = "Item doesn't need to be portable")]
    [SuppressMessage("Microsoft.Portability", "CA1900:ValueTypeFieldsShouldBePortable", MessageId = "Msr3", Justification = "Item doesn't need to be portable")]
    public struct MsrMultiCoreRead
    {
        /// <summary>
        /// Gets the affinity of the cores to read.
        /// </summary>
        [FieldOffset(0)]
        public UInt64 Affinity;

        /// <summary>
        /// Gets the first MSR address.
        /// </summary>
        [FieldOffset(8)]
        public UInt32 Msr0;

        /// <summary>
        /// Gets the second MSR address.
        /// </summary>
        [FieldOffset(12)]
        public UInt32 Msr1;

        /// <summary>
        /// Gets the third MSR address.
        /// </summary>
        [FieldOffset(16)]
        public UInt32 Msr2;

        /// <summary>
        /// Gets the fourth MSR address.
        /// </summary>
        [FieldOffset(20)]
        public UInt32 Msr3;
    }

    /// <summary>
    /// Defines MSR output structure.
    /// </summary>
    [Serializable]
    [SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Struct is not compared")]
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    [SuppressMessage("Microsoft.Portability", "CA1900:ValueTypeFieldsShouldBePortable", MessageId = "MsrData", Justification = "Item doesn't need to be portable")]
    public struct MsrMultiCoreReadOutput
    {
        /// <summary>
        /// Gets the time since last reboot in microseconds.
        /// </summary>
        [FieldOffset(0)]
        public UInt64 MsSinceLastReboot;

        /// <summary>
        /// Gets the time since last reboot in cycles.
        /// </summary>
        [FieldOffset(8)]
        public UInt64 CyclesSinceLastReboot;

        /// <summary>
        /// Gets the affinity of the core that produced the MSR results.
        /// </summary>
        [FieldOffset(16)]
        public UInt64 Affinity;

        /// <summary>
        /// Gets the actual MSR data.
        /// </summary>
        [FieldOffset(24)]
        public UInt64[][] MsrData;
    }
}
