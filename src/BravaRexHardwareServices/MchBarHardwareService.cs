using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text;
using BravaRex.Common;


namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Provides MCHBAR methods to be called at runtime.
    /// </summary>
    public class MchBarHardwareService : IMchBarService
    {
        /// <summary>
        /// Every register access goes through this driver; the constructor asserts it is not null.
        /// </summary>
        private IDriverWrapper biosDriver;

        /// <summary>
        /// Initializes a new instance of the <see cref="MchBarHardwareService"/> class using
        /// the driver resolved for <see cref="IDriverWrapper"/>.
        /// </summary>
        public MchBarHardwareService() : this(IoC.Resolve<IDriverWrapper>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MchBarHardwareService"/> class using
        /// the supplied driver.
        /// </summary>
        /// <param name="driver">The driver to use</param>
        public MchBarHardwareService(IDriverWrapper driver)
        {
            Contract.Assert(driver != null, "biosdriver must not be null.");
            biosDriver = driver;
        }

        /// <summary>
        /// Allows for an Mchbar read of an offset.
        /// </summary>
        /// <param name="offset">Offset in MCHBAR</param>
        /// <param name="dataWidthInBytes">Data width such as 1 byte, 2 for 16-bit, 4..</param>
        /// <returns>Final Value in the MCHBAR offset</returns>
        public uint ReadMchBarOffset(MchBarOffset offset, uint dataWidthInBytes)
        {
            try
            {

                // The privilege is held only inside this using block and is released when the
                // request finishes or throws.
                using (BravaRex.Common.Privileges.Privilege.ElevatePrivileges(new string[] { "SeSystemEnvironmentPrivilege" }))
                {

                    // Builds the driver control code that selects the read request; the write uses
                    // 2325.
                    uint driverFunction = BravaRex.Common.DriverHelpers.CreateCode(2324);

                    var mchbarReadQuery = new MchbarOffsetRead
                    {
                        Offset = offset
                    };

                    // Ensure we don't integer overflow when converting from the byte amount
                    // to bit amount during the conversion.
                    Contract.Assert(dataWidthInBytes < uint.MaxValue / 8, "DataWidthInBytes should not cause an integer overflow when converted to bit size");
                    // ReadLength is in bits, and the output buffer below is sized with the same
                    // number, so a 4-byte read gets a 32-byte buffer.
                    mchbarReadQuery.ReadLength = dataWidthInBytes * 8;

                    byte[] driverRequest = StructSerializer.RawSerialize(mchbarReadQuery);
                    uint outputBufferSizeReturned = 0;
                    byte[] finalValue = new byte[mchbarReadQuery.ReadLength];

                    // A nonzero return from the wrapper is treated as failure.
                    if (biosDriver.DeviceIoControl(driverFunction, driverRequest, (uint)driverRequest.Length, ref finalValue, (uint)finalValue.Length, ref outputBufferSizeReturned, IntPtr.Zero) != 0)
                    {
                        Log.LogError("Read MCHBAR offset query to driver failed for offset: " + offset);
                        throw new DriverAccessException("MCHBAR offset read query failed.");
                    }

                    //We call RawDeserialize and specify the size as uint (as a byte array).
                    //Each read will be 32-bit so we don't need to specify otherwise.
                    return StructSerializer.RawDeserialize<uint>(finalValue, 0);
                }


            }
            catch (Exception Ex)
            {
                // Every failure, including the driver failure above, is rethrown wrapped in
                // DriverAccessException with the original as the inner exception.
                Log.LogError(Ex + "Exception occurred reading from MCHBAR offset: " + offset + " and datawidth: " + dataWidthInBytes);
                //Wrap and rethrow
                throw new DriverAccessException("Read from MCHBAR offset failure", Ex);
            }
        }

        /// <summary>
        /// Allows for an Mchbar write operation.
        /// </summary>
        /// <param name="offset">Offset in MCHBAR</param>
        /// <param name="value">Value to write</param>
        /// <param name="dataWidthInBytes">Data width such as 1 byte, 2 for 16-bit, 4..</param>
        /// <returns>Final Value to display in the MCHBAR offset</returns>        
        public uint WriteMchBarOffset(MchBarOffset offset, uint value, uint dataWidthInBytes)
        {
            // Locks the instance so writes through this object do not overlap; reads take no lock.
            lock (this)
            {
                Log.LogInformation("MCH-BAR-WRITE - {0} - Value: {1:X4} - Width: {2}", offset, value, dataWidthInBytes);
                try
                {
                    string[] elevationPrivileges = new string[]
                    {
                        "SeSystemEnvironmentPrivilege"
                    };
                    Log.LogInformation("About to elevate privileges prior to MCHBAR Write");

                    //Use the system environment privilege
                    using (BravaRex.Common.Privileges.Privilege.ElevatePrivileges(elevationPrivileges))
                    {
                        // Driver control code for the write request, which is separate from the
                        // read code.
                        uint driverFunction = BravaRex.Common.DriverHelpers.CreateCode(2325);

                        var mchbarWriteQuery = new MchbarOffsetWrite
                        {
                            Offset = offset,
                            WriteLength = dataWidthInBytes,
                            WriteData = value
                        };

                        byte[] driverRequest = StructSerializer.RawSerialize(mchbarWriteQuery);
                        //Get back the value that was written. This may not be exactly the
                        //same as the value that was sent when some bits have to be preserved
                        //(e.g. reserved bits).
                        byte[] valueWritten = BitConverter.GetBytes(0u); //length of uint and 0 data.
                        uint outputBufferSizeReturned = 0;

                        // The driver fills the four-byte buffer with the value that was actually
                        // stored.
                        long returnVal = biosDriver.DeviceIoControl(driverFunction, driverRequest, (uint)driverRequest.Length, ref valueWritten, (uint)valueWritten.Length, ref outputBufferSizeReturned, IntPtr.Zero);
                        if (returnVal != 0)
                        {
                            Log.LogError("MCHBAR Offset Write Failed: Offset = {0}, Value = {1:X8}, DataWidth = {2}, Result = {3}",
                                offset, value, dataWidthInBytes, returnVal);
                            throw new DriverAccessException("MCHBAR offset write query failed.");
                        }
                        // The stored value is returned, which may differ from the value that was
                        // sent.
                        return StructSerializer.RawDeserialize<uint>(valueWritten, 0);
                    }
                }
                catch (Exception Ex)
                {
                    // Wraps every failure, including the DriverAccessException thrown above, so
                    // the caller always receives this outer exception.
                    Log.LogError(Ex + "Exception occurred writing to MCHBAR offset: " + offset + " with value: " + value + " and datawidth: " + dataWidthInBytes);

                    //Wrap and rethrow
                    throw new DriverAccessException("Write to MCHBAR offset failure", Ex);
                }
            }
        }
    }
}
