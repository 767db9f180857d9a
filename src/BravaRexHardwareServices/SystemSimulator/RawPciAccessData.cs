namespace BravaRex.HardwareServices.SystemSimulator
{
    /// <summary>
    /// One [PCIDATA] row: a PciAddress value and the data at it.
    /// </summary>
    public class RawPciAccessData
    {
        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        public uint Address { get; set; }

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        public ulong DataValue { get; set; }
    }
}
