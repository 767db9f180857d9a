using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Defines a structure used to track the current settings for discrete SKUs.  The structure has an
    /// ACPI header in front of it so that ACPI has information about the buffer in memory, it is 
    /// required as the SMI mailbox isn't a fixed size buffer.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Struct is not compared")]
    [Serializable]
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct SmiSettingEntry
    {
        /// <summary>
        /// Gets the control this entry represents.
        /// </summary>
        [FieldOffset(0)]
        public uint ControlId;

        /// <summary>
        /// Gets the actual setting value for this control currently.
        /// </summary>
        [FieldOffset(4)]
        public uint SettingValue;
    }

    /// <summary>
    /// Defines a structure used to track the current settings for discrete SKUs.  The structure has an
    /// ACPI header in front of it so that ACPI has information about the buffer in memory, it is 
    /// required as the SMI mailbox isn't a fixed size buffer.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Struct is not compared")]
    [Serializable]
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct SmiSettingsHeader
    {
        /// <summary>
        /// Gets the signature for this buffer (i.e. ACPISMI).
        /// </summary>
        [FieldOffset(0)]
        public uint Signature;

        /// <summary>
        /// Gets the length of this structure.
        /// </summary>
        [FieldOffset(4)]
        public uint Length;

        /// <summary>
        /// Gets the major interface revision this structure represents.
        /// </summary>
        [FieldOffset(8)]
        public ushort MajorRevision;

        /// <summary>
        /// Gets the minor interface revision this structure represents.
        /// </summary>
        [FieldOffset(10)]
        public ushort MinorRevision;

        /// <summary>
        /// Gets the total amount of bios settings that are concatenated at the end of the buffer.
        /// </summary>
        [FieldOffset(12)]
        public uint BiosSettingCount;
    }
}
