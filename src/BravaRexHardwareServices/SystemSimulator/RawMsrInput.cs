namespace BravaRex.HardwareServices.SystemSimulator
{
    /// <summary>
    /// One [RAWMSR] row: a register address and its value, each decimal or 0x-hex text.
    /// </summary>
    public class RawMsrInput
    {
        /// <summary>
        /// Gets or sets the register address text.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets the register value text.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Gets the register address.
        /// </summary>
        public ulong ActualAddress
        {
            get { return TableReader.ParseNumber(this.Address); }
        }

        /// <summary>
        /// Gets the register value.
        /// </summary>
        public ulong ActualValue
        {
            get { return TableReader.ParseNumber(this.Value); }
        }
    }
}
