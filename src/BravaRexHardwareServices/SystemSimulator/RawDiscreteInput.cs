namespace BravaRex.HardwareServices.SystemSimulator
{
    /// <summary>
    /// One [DISCRETE.id] row: a BIOS value of the control and the value displayed for it.
    /// </summary>
    public class RawDiscreteInput
    {
        /// <summary>
        /// Gets or sets the BIOS value text.
        /// </summary>
        public string BiosValue { get; set; }

        /// <summary>
        /// Gets or sets the display value text.
        /// </summary>
        public string DisplayValue { get; set; }

        /// <summary>
        /// Gets the BIOS value.
        /// </summary>
        public uint ActualBiosValue
        {
            get { return (uint)TableReader.ParseNumber(this.BiosValue); }
        }

        /// <summary>
        /// Gets the display value.
        /// </summary>
        public int ActualDisplayValue
        {
            get { return (int)TableReader.ParseNumber(this.DisplayValue); }
        }
    }
}
