namespace BravaRex.HardwareServices.SystemSimulator
{
    /// <summary>
    /// One [BIOS] row: a control of the ACPI control table with its SMI and realtime values (-1 where the control has none).
    /// </summary>
    public class BiosDeviceInput
    {
        /// <summary>
        /// Gets or sets the control id.
        /// </summary>
        public uint Id { get; set; }

        /// <summary>
        /// Gets or sets the default BIOS value.
        /// </summary>
        public uint Default { get; set; }

        /// <summary>
        /// Gets or sets the minimum BIOS value.
        /// </summary>
        public uint MinData { get; set; }

        /// <summary>
        /// Gets or sets the maximum BIOS value.
        /// </summary>
        public uint MaxData { get; set; }

        /// <summary>
        /// Gets or sets the minimum display value.
        /// </summary>
        public int MinDisplay { get; set; }

        /// <summary>
        /// Gets or sets the maximum display value.
        /// </summary>
        public int MaxDisplay { get; set; }

        /// <summary>
        /// Gets or sets the display precision.
        /// </summary>
        public int Precision { get; set; }

        /// <summary>
        /// Gets or sets the control flags.
        /// </summary>
        public int Flags { get; set; }

        /// <summary>
        /// Gets or sets the count of discrete values.
        /// </summary>
        public int NumItems { get; set; }

        /// <summary>
        /// Gets or sets the active SMI value, or -1.
        /// </summary>
        public int SmiActiveValue { get; set; }

        /// <summary>
        /// Gets or sets the value read at runtime, or -1.
        /// </summary>
        public int RealtimeActiveValue { get; set; }
    }
}
