using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Defines a structure used to track the current settings for XMP profiles.  It begins with an
    /// ACPI header so that ACPI knows the size of the buffer that should be copied when performing ACPI
    /// calls.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Struct is not compared")]
    [Serializable]
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct XmpDisplayValue
    {
        /// <summary>
        /// Gets the ID of the associated control.
        /// </summary>
        [FieldOffset(0)]
        public ushort ControlId;

        /// <summary>
        /// Reserved.
        /// </summary>
        [FieldOffset(2)]
        public byte Reserved;

        /// <summary>
        /// Gets the precision of display values.
        /// </summary>
        [FieldOffset(3)]
        public byte Precision;

        /// <summary>
        /// Gets the display value.
        /// </summary>
        [FieldOffset(4)]
        public uint DisplayValue;
    }
}
