/*
 * Reads and writes HPET registers through a driver's DeviceIoControl interface. The two packed
 * structs are the request buffers: HpetOffsetRead holds an address and a width, and
 * HpetOffsetWrite adds the value to write. Both public methods raise privileges, turn the
 * HpetOffset enum into the base address plus a register offset, serialize the request and send it
 * with their own IOCTL code. The base address is looked up through WMI in GetHpetBaseAddress and
 * cached in a static field shared by all instances. Failures are logged and rethrown as
 * DriverAccessException.
 */
namespace BravaRex.HardwareServices
{
    using System;
    using System.Runtime.InteropServices;
    using System.Diagnostics.CodeAnalysis;
    using System.Management;

    using BravaRex.Common;
    using BravaRex.Common.Privileges;

    /// <summary>
    /// Simple structure for reads to support the serializer
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    [SuppressMessage("Microsoft.Portability", "CA1900:ValueTypeFieldsShouldBePortable", MessageId = "MsrByteRead",
        Justification = "Internal call only")]
    [SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes",
        Justification = "Struct is not compared")]
    [Serializable]
    public struct HpetOffsetRead
    {
        /// <summary>
        /// Absolute address, meaning the base address plus the register offset chosen by the switch
        /// in ReadHpetOffset.
        /// </summary>
        [FieldOffset(0)]
        public uint BaseWithOffset;

        /// <summary>
        /// ReadHpetOffset fills this in bits, not bytes.
        /// </summary>
        [FieldOffset(4)]
        public uint ReadLength;
    }
    /// <summary>
    /// Simple structure for writes to support the serializer
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    [SuppressMessage("Microsoft.Portability", "CA1900:ValueTypeFieldsShouldBePortable", MessageId = "MsrByteRead",
        Justification = "Internal call only")]
    [SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes",
        Justification = "Struct is not compared")]
    [Serializable]
    public struct HpetOffsetWrite
    {
        /// <summary>
        /// Write request of 16 bytes: the address at 0, the width at 4 and a 64-bit value at 8, so
        /// a full-width register value fits.
        /// </summary>
        [FieldOffset(0)]
        public uint BaseWithOffset;

        [FieldOffset(4)]
        public uint WriteLength;

        //8 bytes reserved for serialization of the following structure
        [FieldOffset(8)]
        public ulong WriteData;
    }

    /// <summary>
    /// Hardware Service for HPET communication
    /// </summary>
    public class HpetHardwareService : IHpetService
    {
        /// <summary>
        /// Because this field is static, every instance shares the lookup result. Zero means the
        /// address is not yet known, and the next call repeats the lookup.
        /// </summary>
        static uint hpetBaseAddress;

        IDriverWrapper biosDriver;

        public HpetHardwareService(IDriverWrapper driver)
        {
            Contract.Assert(driver != null, "biosdriver must not be null.");
            biosDriver = driver;
        }

        /// <summary>
        /// Read the specified offset into the HPET address space.
        /// </summary>
        public byte[] ReadHpetOffset(HpetOffset offset, uint dataWidthInBytes)
        {
            try
            {
                // Set privileges
                string[] DriverPrivs = {
                                           "SeSystemEnvironmentPrivilege"
                                       };
                // The privilege object is disposed when the block exits, whether by return or by
                // throw.
                using (Privilege.ElevatePrivileges(DriverPrivs))
                {
                    uint IOCTL_BIOSVAR_HPET_OFFSET_READ = DriverHelpers.CreateCode(2328u);
                    HpetOffsetRead readData = new HpetOffsetRead();
                    // Register offsets from the base are GeneralCapabilities at 0,
                    // GeneralConfiguration at 0x10 and MainCounterValue at 0xF0. With a base of
                    // 1000, the counter address is 1240. Any other enum value is logged and falls
                    // back to the base address.
                    switch (offset)
                    {
                        case HpetOffset.GeneralCapabilities:
                            readData.BaseWithOffset = GetHpetBaseAddress();
                            break;
                        case HpetOffset.GeneralConfiguration:
                            readData.BaseWithOffset = GetHpetBaseAddress() + 0x10;
                            break;
                        case HpetOffset.MainCounterValue:
                            readData.BaseWithOffset = GetHpetBaseAddress() + 0xF0;
                            break;
                        default:
                            Log.LogError("Read of unknown HPET offset requested!\n");
                            readData.BaseWithOffset = GetHpetBaseAddress();
                            break;
                    }

                    // The width is multiplied by 8 on the next line, and this bound keeps the
                    // product inside uint. For example, 0x1FFFFFFE × 8 = 0xFFFFFFF0, but
                    // 0x20000000 × 8 would wrap to 0.
                    Contract.Assert(dataWidthInBytes < 0x1FFFFFFF, "DataWidthInBytes should not cause an integer overflow when converted to bit size");
                    readData.ReadLength = dataWidthInBytes * 8;
                    byte[] buffer = StructSerializer.RawSerialize(readData);
                    uint cbReturned = 0;
                    byte[] hpetBytes2Return = new byte[readData.ReadLength];

                    // The driver fills hpetBytes2Return in place through the ref parameter, and
                    // that array is handed back to the caller as raw register bytes.
                    long result = biosDriver.DeviceIoControl( IOCTL_BIOSVAR_HPET_OFFSET_READ, buffer,
                        (uint)buffer.Length,
                        ref hpetBytes2Return,
                        (uint)hpetBytes2Return.Length,
                        ref cbReturned,
                        IntPtr.Zero);

                    if (result != 0)
                    {
                        Log.LogError("Read HPET offset query to driver failed for offset: " + offset);
                        throw new DriverAccessException("HPET offset read query failed.");
                    }

                    return hpetBytes2Return;
                }
            }
            catch (Exception ex)
            {
                // Error logging and handling
                Log.LogError(ex + "Exception occurred reading from HPET offset: " + offset + " and datawidth: " + dataWidthInBytes);
                // Every exception is logged and wrapped in a new DriverAccessException. That
                // includes the DriverAccessException thrown above for a non-zero result and the
                // FieldAccessException from the base address lookup.
                throw new DriverAccessException("Read from HPET offset failure", ex);
            }
        }

        /// <summary>
        /// Write the specified offset into the HPET address space.
        /// </summary>
        public uint WriteHpetOffset(HpetOffset offset, ulong value, uint dataWidthInBytes)
        {
            // Writes on one instance run one at a time under this lock, while reads take no lock.
            lock (this)
            {
                Log.LogInformation("HPET-WRITE - {0} - Value: {1:X4} - Width: {2}", offset, value, dataWidthInBytes);
                try
                {
                    // Set privileges
                    string[] DriverPrivs = { "SeSystemEnvironmentPrivilege" };
                    Log.LogInformation("About to elevate privileges prior to HPET Write");
                    using (Privilege.ElevatePrivileges(DriverPrivs))
                    {
                        uint IOCTL_BIOSVAR_HPET_OFFSET_WRITE = DriverHelpers.CreateCode(2329u);
                        HpetOffsetWrite hpetData = new HpetOffsetWrite();
                        // The read path converts the width to bits, but here it is passed in bytes
                        // exactly as given.
                        hpetData.WriteLength = dataWidthInBytes;
                        hpetData.WriteData = value;
                        // Uses the same offset mapping and fallback as ReadHpetOffset.
                        switch (offset)
                        {
                            case HpetOffset.GeneralCapabilities:
                                hpetData.BaseWithOffset = GetHpetBaseAddress();
                                break;
                            case HpetOffset.GeneralConfiguration:
                                hpetData.BaseWithOffset = GetHpetBaseAddress() + 0x10;
                                break;
                            case HpetOffset.MainCounterValue:
                                hpetData.BaseWithOffset = GetHpetBaseAddress() + 0xF0;
                                break;
                            default:
                                Log.LogError("Read of unknown HPET offset requested!\n");
                                hpetData.BaseWithOffset = GetHpetBaseAddress();
                                break;
                        }

                        // Serialize our IN buffer
                        byte[] bufferSend = StructSerializer.RawSerialize(hpetData);

                        uint cbReturned = 0;
                        uint result2Return = 0;
                        // Four zero bytes serve as the output buffer, so the driver can return at
                        // most a 4-byte result.
                        byte[] tempReturn = BitConverter.GetBytes(result2Return);

                        // Make the driver call as a synchronous call
                        long result = biosDriver.DeviceIoControl(
                            IOCTL_BIOSVAR_HPET_OFFSET_WRITE,
                            bufferSend,
                            (uint)bufferSend.Length,
                            ref tempReturn,
                            (uint)tempReturn.Length,
                            ref cbReturned,
                            IntPtr.Zero);

                        if (result != 0)
                        {
                            Log.LogError("HPET Offset Write Failed: Offset = {0}, Value = {1:X8}, DataWidth = {2}, Result = {3}", offset, value, dataWidthInBytes, result);
                            throw new DriverAccessException("HPET offset write query failed.");
                        }

                        // Deserialze
                        result2Return = StructSerializer.RawDeserialize<uint>(tempReturn, 0);

                        // The four bytes the driver wrote back, read as a uint, become the return
                        // value.
                        return result2Return;
                    }
                }
                catch (Exception ex)
                {
                    // Error logging and handling
                    Log.LogError(ex + "Exception occurred writing to HPET offset: " + offset + " with value: " + value + " and datawidth: " + dataWidthInBytes);
                    throw new DriverAccessException("Write to HPET offset failure", ex);
                }
            }
        }
        /// <summary>
        /// Get the base address for HPET offset read/ write.
        /// </summary>
        /// <returns>base address</returns>
        private uint GetHpetBaseAddress()
        {
            try
            {
                // WMI is queried only while the cached value is zero. Once an address parses to a
                // non-zero value, later calls return it without a query.
                if (hpetBaseAddress == 0)
                {
                    using (ManagementClass pnp = new ManagementClass
                           (@"\\.\ROOT\cimv2:Win32_PNPAllocatedResource"))
                    {
                        // Walks every allocated-resource association and keeps the one whose
                        // Dependent device path contains the ACPI HPET identifier PNP0103.
                        foreach (ManagementObject result in pnp.GetInstances())
                        {
                            if (result["Dependent"].ToString().Contains(@"ACPI\\PNP0103\"))
                            {
                                // Keeps the part of the Antecedent reference after the first '.'
                                // and turns its quotes into spaces. For example, a reference
                                // ending in .StartingAddress="1000" becomes "StartingAddress= 1000
                                // ".
                                string hpetStartingAddress = result["Antecedent"].ToString().Split('.')[1].Replace('"', ' ');
                                if (hpetStartingAddress.StartsWith("StartingAddress="))
                                {
                                    // TryParse accepts surrounding whitespace, so " 1000 " parses
                                    // to 1000. A failed parse resets hpetBaseAddress to 0 through
                                    // the out parameter, so the loop keeps looking and the logged
                                    // value is 0.
                                    if (UInt32.TryParse(hpetStartingAddress.Split('=')[1], out hpetBaseAddress))
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        Log.LogError("Cannot retrive HPET base address {0}", hpetBaseAddress);
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Error logging and handling
                Log.LogError(ex + "Exception occurred while reading to HPET base address");
                // Lookup errors surface as FieldAccessException, and both public callers wrap it
                // in DriverAccessException.
                throw new FieldAccessException("Get HPET base address failure", ex);
            }

            // If no entry matches and parses, this returns 0 and the next call runs the WMI query
            // again.
            return hpetBaseAddress;
        }
    }
}
