using System.Collections.Generic;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Defines the mapping of all operations that OC HW implementation
    /// must support.  SmiHardwareService offers the lowest level calls into an SMI based
    /// BIOS and is not intended to be used by callers outside of the AcpiInvokeService.
    /// </summary>
    public interface ISmiHardwareService
    {
        /// <summary>
        /// Gets the hardware records from the BIOS scheme.
        /// </summary>
        List<SmiDriverRecord> HardwareRecords { get; }

        /// <summary>
        /// Sets the requested SMI address.
        /// </summary>
        /// <param name="smiAddress">The address of the SMI data memory region.</param>
        void SetSmiAddress(uint smiAddress);

        /// <summary>
        /// Save the physical address returned by the driver as value returned by ACPI for SSIF.
        /// </summary>
        /// <param name="smiAddress">The address of the SMI data memory region.</param>
        void SetSmiPhysicalAddress(uint smiAddress);

        /// <summary>
        /// Reads the SMI values.
        /// </summary>
        /// <returns>Returns the values read.</returns>
        byte[] ReadValues();

        /// <summary>
        /// Writes the SMI values.
        /// </summary>
        /// <param name="writeBuffer">New overclocking values.</param>
        /// <returns>Returns the provided buffer.</returns>
        uint WriteValues(byte[] writeBuffer);
    }
}
