namespace BravaRex.HardwareServices
{
    using BravaRex.Common;

    /// <summary>
    /// Service to read and write the PCI bus
    /// </summary>
    public class NullPciService : IPciHardwareService
    {
        /// <summary>
        /// Initializes a new instance of the NullPciService class.
        /// </summary>
        public NullPciService()
        {
        }

        /// <summary>
        /// Reads the PCI address provided.
        /// </summary>
        /// <param name="address">The bus, device, function, offset to the data</param>
        /// <returns>The 64 bits of data stored in the register</returns>
        public ulong ReadPciData(PciAddress address)
        {
            // Reads always give 0, and writes are never kept.
            return 0;
        }

        /// <summary>
        /// Writes the PCI address provided.
        /// </summary>
        /// <param name="address">The bus, device, function, offset to the data</param>
        /// <param name="value">Value to write</param>
        /// <returns>NTSTATUS of operation</returns>
        public uint WritePciData(PciAddress address, ulong value)
        {
            // The write is only logged and returns a success status of 0.
            Log.LogInformation("WritePciData called for {0} for value {1}", address, value);
            return 0;
        }
    }
}
