namespace BravaRex.HardwareServices.SystemSimulator
{
    /// <summary>
    /// One [SMI_OVERLOADS] row: a [BIOS] control id and the SMI value put into it.
    /// </summary>
    public class SmiOverload
    {
        /// <summary>
        /// Gets or sets the control id text.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the SMI value text.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Gets the control id.
        /// </summary>
        public uint ActualId
        {
            get { return (uint)TableReader.ParseNumber(this.Id); }
        }

        /// <summary>
        /// Gets the SMI value.
        /// </summary>
        public uint ActualValue
        {
            get { return (uint)TableReader.ParseNumber(this.Value); }
        }
    }
}
