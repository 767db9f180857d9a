using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Defines an ACPI structure used to collect monitoring information from the monitor.
    /// The appropriate amount of these entries should fit back to back following the header
    /// in memory, as is required by ACPI, and used via ACPI to convert an ACPI structure
    /// into this one.
    /// </summary>
    [Serializable]
    [SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Struct is not compared")]
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct AcpiMonitorInfo
    {
        /// <summary>
        /// Gets usage type of the particular monitor.
        /// </summary>
        [FieldOffset(0)]
        public uint UsageId;

        /// <summary>
        /// Gets unique identifier for the particular monitor.
        /// </summary>
        [FieldOffset(4)]
        public uint UniqueId;

        /// <summary>
        /// Gets or sets the current value of the monitor.
        /// </summary>
        [FieldOffset(8)]
        public uint CurrentValue;

        /// <summary>
        /// Gets the reserved for future use.
        /// </summary>
        [FieldOffset(12)]
        public uint Reserved;
    }
}
