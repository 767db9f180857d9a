namespace BravaRex.HardwareServices.SystemSimulator
{
    /// <summary>
    /// One [MCHBAROFFSET] row: an MchBarOffset value and the data at it.
    /// </summary>
    public class RawMchBarData
    {
        /// <summary>
        /// Gets or sets the offset.
        /// </summary>
        public uint OffsetId { get; set; }

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        public uint DataValue { get; set; }
    }
}
