using System.Diagnostics.CodeAnalysis;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Defines the mapping of all ACPI methods and their signatures that OC HW implementation
    /// must support.
    /// </summary>
    public interface IAcpiHardwareService
    {
        /// <summary>
        /// Get the list of supported overclocking controls.
        /// </summary>
        /// <param name="errorCode">The error code returned from the bios.</param>
        /// <param name="outBuffer">The buffer containing the raw bios data.</param>
        void GetAvailableControls(out uint errorCode, out byte[] outBuffer);

        /// <summary>
        /// Get discrete values (frequencies) supported for specified implementation type.
        /// </summary>
        /// <param name="implementationType">Defines which type of implementation profile to return.</param>
        /// <param name="errorCode">The error code returned from the bios.</param>
        /// <param name="outBuffer">The buffer containing the raw bios data.</param>
        void GetSupportedDiscreteValues(uint implementationType, out uint errorCode, out byte[] outBuffer);

        /// <summary>
        /// Read the current bios level XMP profile data.
        /// </summary>
        /// <param name="profileId">The profile id to read.</param>
        /// <param name="errorCode">The error code returned from the bios.</param>
        /// <param name="outBuffer">The buffer containing the raw bios data.</param>
        void GetXmpData(
            uint profileId,
            out uint errorCode,
            out byte[] outBuffer);

        /// <summary>
        /// Get OC SMI command value the BMC should use to filter data sent from IF.
        /// </summary>
        /// <returns>The value of the smi command byte.</returns>
        uint GetSmiCommandValue();

        /// <summary>
        /// Read the current value for the specified setting.
        /// </summary>
        /// <param name="implementationType">The implementation type to invoke.</param>
        /// <param name="errorCode">The error code returned from the BIOS.</param>
        /// <returns>The value that was read.</returns>
        byte[] Read(uint implementationType, out uint errorCode);

        /// <summary>
        /// Write a value for the specified setting.
        /// </summary>
        /// <param name="implementationType">The implementation type to invoke.</param>
        /// <param name="value">The value to write.</param>
        /// <param name="errorCode">The error code returned from the BIOS.</param>
        /// <returns>The value highest value for the specified controller.</returns>
        uint Write(uint implementationType, uint value, out uint errorCode);

        /// <summary>
        /// Gets the version number for this interface (i.e. what the OEM certified against).
        /// </summary>
        /// <returns>The interface version.</returns>
        uint GetInterfaceVersion();

        /// <summary>
        /// Gets the physical address the driver mapped into process address space.
        /// </summary>
        /// <param name="errorCode">The error code returned from the BIOS.</param>
        /// <param name="physicaladdress">Physical Address of the SMI window.</param>
        void GetSmiPhysicalAddress(out uint errorCode, out uint physicaladdress);
    }
}
