namespace BravaRex.HardwareServices
{
    using System;
    using BravaRex.Common;
    using BravaRex.Common.Privileges;

    /// <summary>
    /// Service to read and write the PCI bus
    /// </summary>
    public class PciHardwareService : IPciHardwareService
    {
        /// <summary>
        /// IOCTL function for PCI reads
        /// </summary>
        private const uint ReadPciIoctl = 0x913;

        /// <summary>
        /// IOCTL function for PCI writes
        /// </summary>
        private const uint WritePciIoctl = 0x916;

        /// <summary>
        /// Handle to driver
        /// </summary>
        private IDriverWrapper biosDriver;

        /// <summary>
        /// Initializes a new instance of the PciHardwareService class.
        /// </summary>
        public PciHardwareService()
            : this(IoC.Resolve<IDriverWrapper>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the PciHardwareService class.
        /// </summary>
        /// <param name="driver">The driver wrapper used to communicate with the BIOS driver</param>
        public PciHardwareService(IDriverWrapper driver)
        {
            // The check sits only in the constructor; the methods use the driver without checking
            // it again.
            Contract.Assert(driver != null, "biosdriver must not be null.");
            this.biosDriver = driver;
        }

        /// <summary>
        /// Reads the PCI address provided.
        /// </summary>
        /// <param name="address">The bus, device, function, offset to the data</param>
        /// <returns>The 64 bits of data stored in the register</returns>
        public ulong ReadPciData(PciAddress address)
        {
            // Reads take no lock, unlike writes, so a read can run at the same time as a write.
            try
            {
                using (Privilege.ElevatePrivileges(new[] { "SeSystemEnvironmentPrivilege" }))
                {
                    uint dwIoControlCode = DriverHelpers.CreateCode(PciHardwareService.ReadPciIoctl);
                    // The address is converted to a 32-bit value and sent as 4 little-endian
                    // bytes.
                    byte[] lpInBuffer = BitConverter.GetBytes((uint)address);
                    uint bytesReturned = 0;
                    // The driver fills 8 bytes, which are returned as one 64-bit value.
                    byte[] lpOutBuffer = new byte[8];

                    if (this.biosDriver.DeviceIoControl(dwIoControlCode, lpInBuffer, (uint)lpInBuffer.Length, ref lpOutBuffer, (uint)lpOutBuffer.Length, ref bytesReturned, IntPtr.Zero) != 0)
                    {
                        Log.LogError("Read PCI query to driver failed for {0}", address);
                        throw new DriverAccessException("PCI read query failed.");
                    }

                    return StructSerializer.RawDeserialize<ulong>(lpOutBuffer, 0);
                }
            }
            catch (Exception e)
            {
                Log.LogError(e + string.Format("Exception occurred reading from PCI {0}", address));
                throw new DriverAccessException("Read from PCI address space failure", e);
            }
        }

        /// <summary>
        /// Writes the PCI address provided.
        /// </summary>
        /// <param name="address">The bus, device, function, offset to the data</param>
        /// <param name="value">Value to write</param>
        /// <returns>NTSTATUS of operation</returns>
        public uint WritePciData(PciAddress address, ulong value)
        {
            lock (this)
            {
                try
                {
                    string[] requiredPrivileges = new[] { "SeSystemEnvironmentPrivilege" };
                    Log.LogInformation("About to elevate privileges prior to PCI Write");
                    using (Privilege.ElevatePrivileges(requiredPrivileges))
                    {
                        uint dwIoControlCode = DriverHelpers.CreateCode(PciHardwareService.WritePciIoctl);
                        byte[] lpInBuffer = StructSerializer.RawSerialize(new PciWrite { Address = address, WriteValue = value });

                        uint bytesReturned = 0;

                        // The 4-byte zero buffer receives the status the method returns.
                        byte[] lpOutBuffer = BitConverter.GetBytes(0u);

                        if (this.biosDriver.DeviceIoControl(dwIoControlCode, lpInBuffer, (uint)lpInBuffer.Length, ref lpOutBuffer, (uint)lpOutBuffer.Length, ref bytesReturned, IntPtr.Zero) != 0)
                        {
                            Log.LogError("Write PCI query to driver failed for {0} with value {1}", address, value);
                            throw new DriverAccessException("PCI write query failed.");
                        }

                        return StructSerializer.RawDeserialize<uint>(lpOutBuffer, 0);
                    }
                }
                catch (Exception e)
                {
                    Log.LogError(e + string.Format("Exception occurred writing to PCI {0} with value {1}", address, value));
                    throw new DriverAccessException("Write to PCI address space failure", e);
                }
            }
        }
    }
}
