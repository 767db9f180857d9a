namespace BravaRex.HardwareServices.SystemSimulator
{
    /// <summary>
    /// One [OCMAILBOXCOMMANDS] row: the read and write command bytes of a mailbox setting, its two parameters and the value a read returns.
    /// </summary>
    public class RawMailboxInput
    {
        /// <summary>
        /// Gets or sets the read command text.
        /// </summary>
        public string ReadCommand { get; set; }

        /// <summary>
        /// Gets or sets the write command text.
        /// </summary>
        public string WriteCommand { get; set; }

        /// <summary>
        /// Gets or sets the first parameter text.
        /// </summary>
        public string Param1 { get; set; }

        /// <summary>
        /// Gets or sets the second parameter text.
        /// </summary>
        public string Param2 { get; set; }

        /// <summary>
        /// Gets or sets the value text a read returns.
        /// </summary>
        public string ExpectedReturn { get; set; }

        /// <summary>
        /// Gets the read command.
        /// </summary>
        public byte ActualReadCommand
        {
            get { return (byte)TableReader.ParseNumber(this.ReadCommand); }
        }

        /// <summary>
        /// Gets the write command.
        /// </summary>
        public byte ActualWriteCommand
        {
            get { return (byte)TableReader.ParseNumber(this.WriteCommand); }
        }

        /// <summary>
        /// Gets the first parameter.
        /// </summary>
        public byte ActualParam1
        {
            get { return (byte)TableReader.ParseNumber(this.Param1); }
        }

        /// <summary>
        /// Gets the second parameter.
        /// </summary>
        public byte ActualParam2
        {
            get { return (byte)TableReader.ParseNumber(this.Param2); }
        }

        /// <summary>
        /// Gets the value a read returns.
        /// </summary>
        public uint ActualExpectedReturn
        {
            get { return (uint)TableReader.ParseNumber(this.ExpectedReturn); }
        }
    }
}
