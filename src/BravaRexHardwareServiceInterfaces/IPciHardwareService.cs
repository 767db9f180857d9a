namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Defines the PCI registers that can be read or written.
    /// </summary>
    public enum PciAddress : uint
    {
        /// <summary>
        /// PCI: MCHBAR_BASE
        /// </summary>
        MchbarBase = 0,

        /// <summary>
        /// PCI: Runtime Turbo.
        /// </summary>
        RuntimeTurbo,

        /// <summary>
        /// PCI: Turbo Power Limit.
        /// </summary>
        TurboPowerLimit,

        /// <summary>
        /// PCI: Runtime Turbo HSWE.
        /// </summary>
        RuntimeTurboHSWE,

        /// <summary>
        /// PCI: Turbo Power Limit HSWE.
        /// </summary>
        TurboPowerLimitHSWE
    }

    /// <summary>
    /// Defines the mapping of all operations that OC PCI device implementation 
    /// must support to retrieve or update PCI device configuration. 
    /// </summary>
    public interface IPciHardwareService
    {
        /// <summary>
        /// Read PCI device configuration.
        /// </summary>
        /// <param name="address">Bit address of the PCI register to read.</param>
        /// <returns>Configuration data.</returns>
        ulong ReadPciData(PciAddress address);

        /// <summary>
        /// Write configuration data for specified PCI register.
        /// </summary>
        /// <param name="address">Bit address of the PCI register to write.</param>
        /// <param name="value">The configuration data to write.</param>
        /// <returns>Driver error code.</returns>
        uint WritePciData(PciAddress address, ulong value);
    }
}
