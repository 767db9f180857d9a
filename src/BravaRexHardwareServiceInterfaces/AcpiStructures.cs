using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Defines an ACPI structure used to retrieve BIOS data.  This structure is 8 bytes, with the first four bytes being
    /// an error code from the method call.  The remaining bytes are the value for the specified control.
    /// This structure is meant to be used to interpret data returned by ACPI calls.
    /// </summary>
    [Serializable]
    [SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Struct is not compared")]
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct AcpiBiosRead
    {
        /// <summary>
        /// The return code indicating if the data returned is valid.
        /// </summary>
        [FieldOffset(0)]
        public uint ErrorCode;

        /// <summary>
        /// Gets the current value as read.
        /// </summary>
        [FieldOffset(4)]
        public uint CurrentValue;
    }

    /// <summary>
    /// Defines an ACPI structure used to retrieve OC control data from the BIOS.
    /// This tells us of a specified control: what the default is for it, the range is,
    /// the precision, how many values it supports, and its identifier.
    /// <p>
    /// It is followed in memory by N discrete cells, where N is the number of values for
    /// this control.
    /// </summary>
    [Serializable]
    [SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Struct is not compared")]
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct AcpiControlInfo
    {
        /// <summary>
        /// Gets the id of the control.
        /// </summary>
        [FieldOffset(0)]
        public uint Id;

        /// <summary>
        /// Gets the number of values this control has, if it is discrete.
        /// </summary>
        [FieldOffset(4)]
        public ushort ValueCount;

        /// <summary>
        /// Gets the precision of the display values.
        /// </summary>
        [FieldOffset(6)]
        public byte Precision;

        /// <summary>
        /// Gets the flags for this control.
        /// </summary>
        [FieldOffset(7)]
        public byte Flags;

        /// <summary>
        /// Gets the default bios value for this control.
        /// </summary>
        [FieldOffset(8)]
        public uint DefaultValue;

        /// <summary>
        /// Gets the minimum bios value for this control.
        /// </summary>
        [FieldOffset(12)]
        public uint MinimumBiosValue;

        /// <summary>
        /// Gets the maximum bios value for this control.
        /// </summary>
        [FieldOffset(16)]
        public uint MaximumBiosValue;

        /// <summary>
        /// Gets the minimum display value for this control.
        /// </summary>
        [FieldOffset(20)]
        public int MinimumDisplayValue;

        /// <summary>
        /// Gets the maximum display value for this control.
        /// </summary>
        [FieldOffset(24)]
        public int MaximumDisplayValue;
    }

    /// <summary>
    /// Defines an ACPI structure used to retrieve the list of discrete values supported by a control.
    /// This is a list meant to be read sequentially, as they are listed back to back in memory.
    /// </summary>
    [Serializable]
    [SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Struct is not compared")]
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct AcpiDiscreteValue
    {
        /// <summary>
        /// Gets the BIOS value.
        /// </summary>
        [FieldOffset(0)]
        public uint BiosValue;

        /// <summary>
        /// Gets the display value.
        /// </summary>
        [FieldOffset(4)]
        public int DisplayValue;
    }
}
