/*
 * Sends ACPI requests to a kernel driver through an IDriverWrapper and turns the replies into
 * status checks, error codes and raw byte buffers. Each public query raises
 * SeSystemEnvironmentPrivilege, issues DeviceIoControl with its own control code, and treats any
 * status other than zero as failure. The three list queries (controls, discrete values, XMP data)
 * first pass a 4-byte buffer. On an overflow status they read the needed size from that buffer and
 * retry once, and on a data error status they call a private raw variant with the size learned so
 * far. Every exception, including the ones thrown here for a bad status, is logged and rethrown
 * wrapped in a DriverAccessException. The buffers returned by the list queries start with the
 * 4-byte code that the list decoders in AcpiHardwareSerialization skip before reading records.
 */
using System;
using BravaRex.Common;
using BravaRex.Common.Privileges;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// This class is responsible for marshalling commands to and from the ACPI driver.
    /// </summary>
    public class AcpiHardwareService : IAcpiHardwareService
    {
        /// <summary>
        /// When this status comes back, the first four bytes of the short buffer are read as the
        /// size to allocate for the single retry.
        /// </summary>
        private const long StatusBufferOverflow = 0x000000EAL; // the expected buffer is too small for the data returned by the driver
        /// <summary>
        /// In the three list queries this status starts the fallback to the raw control code;
        /// GetSmiPhysicalAddress copies it into errorCode instead.
        /// </summary>
        private const long StatusDataError = 0x00000017L;
        /// <summary>
        /// Only this status counts as success; any other value left after the optional retry leads
        /// to a throw.
        /// </summary>
        private const long StatusSuccess = 0L;

        /// <summary>
        /// CTL_CODE builds each code from the unknown device type, a function number, and zero for
        /// both method and access, so the function number is the only part that tells requests
        /// apart; changing one changes which driver request is sent.
        /// </summary>
        private readonly uint ctlCodeGetSmiCommandValue = DriverHelpers.CTL_CODE(DriverHelpers.FILE_DEVICE_UNKNOWN, 2063, 0, 0);
        private readonly uint ctlCodeGetAvailableControls = DriverHelpers.CTL_CODE(DriverHelpers.FILE_DEVICE_UNKNOWN, 2064, 0, 0);
        private readonly uint ctlCodeGetDiscreteValues = DriverHelpers.CTL_CODE(DriverHelpers.FILE_DEVICE_UNKNOWN, 2065, 0, 0);
        private readonly uint ctlCodeDeviceRead = DriverHelpers.CTL_CODE(DriverHelpers.FILE_DEVICE_UNKNOWN, 2061, 0, 0);
        private readonly uint ctlCodeDeviceWrite = DriverHelpers.CTL_CODE(DriverHelpers.FILE_DEVICE_UNKNOWN, 2062, 0, 0);
        private readonly uint ctlCodeGetXmpData = DriverHelpers.CTL_CODE(DriverHelpers.FILE_DEVICE_UNKNOWN, 2066, 0, 0);
        private readonly uint ctlCodeGetInterfaceVersion = DriverHelpers.CTL_CODE(DriverHelpers.FILE_DEVICE_UNKNOWN, 2049, 0, 0);
        /// <summary>
        /// The raw codes are only used by the private GetRaw methods, which run as fallbacks from
        /// the matching public list query.
        /// </summary>
        private readonly uint ctlCodeGetRawAvailableControls = DriverHelpers.CTL_CODE(DriverHelpers.FILE_DEVICE_UNKNOWN, 2067, 0, 0);
        private readonly uint ctlCodeGetRawDiscreteValues = DriverHelpers.CTL_CODE(DriverHelpers.FILE_DEVICE_UNKNOWN, 2068, 0, 0);
        private readonly uint ctlCodeGetRawXmpData = DriverHelpers.CTL_CODE(DriverHelpers.FILE_DEVICE_UNKNOWN, 2069, 0, 0);
        private readonly uint ctlCodeGetSMICommonBufferPhysicalAddress = DriverHelpers.CTL_CODE(DriverHelpers.FILE_DEVICE_UNKNOWN, 2070, 0, 0);

        /// <summary>
        /// Set once by a constructor and shared by every request; nothing in this class opens,
        /// closes or replaces it afterwards.
        /// </summary>
        private IDriverWrapper acpiDriver;

        /// <summary>
        /// Resolves the wrapper registered under the name AcpiDriverWrapper, then delegates to the
        /// constructor that takes a driver directly.
        /// </summary>
        public AcpiHardwareService() : this(IoC.Resolve<IDriverWrapper>("AcpiDriverWrapper"))
        {
        }

        public AcpiHardwareService(IDriverWrapper driver)
        {
            // A null driver is stored as is; the first request then throws inside its try block
            // and reaches the caller as a DriverAccessException.
            acpiDriver = driver;
        }

        /// <summary>
        /// Return the available controls that this system can be tweaked with.
        /// </summary>
        public void GetAvailableControls(out uint errorCode, out byte[] outBuffer)
        {
            try
            {
                // The using block holds the returned object across the whole two-step exchange and
                // disposes it when the block ends, including when an exception leaves it.
                using (Privilege.ElevatePrivileges(new[] { "SeSystemEnvironmentPrivilege" }))
                {
                    long status;
                    // Start with room for just one 4-byte word; the driver is expected to reply
                    // with the overflow status and put the required size in that word.
                    uint currentBufferSize = sizeof(uint);

                    outBuffer = new byte[currentBufferSize];

                    // No input is passed for this request; the reply is written into outBuffer
                    // through the ref parameter.
                    status = acpiDriver.DeviceIoControl(ctlCodeGetAvailableControls, null, ref outBuffer);

                    // _BUF has a length of 1, we will be getting an overflow
                    if (status == StatusBufferOverflow)
                    {
                        // Example: if the first four bytes hold 0x64, the retry buffer is 100
                        // bytes. The size is read as signed and then cast to uint.
                        currentBufferSize = (uint)BitConverter.ToInt32(outBuffer, 0);
                        Contract.Assert(currentBufferSize >= sizeof(uint), "Output buffer size must be large enough to hold an error code.");
                        outBuffer = new byte[currentBufferSize];
                        // There is only one retry: if the driver still reports an overflow, the
                        // status check below throws.
                        status = acpiDriver.DeviceIoControl(ctlCodeGetAvailableControls, null, ref outBuffer);
                    }

                    // Reached both when the first call fails with a status other than overflow and
                    // when the retry fails.
                    if (status != StatusSuccess)
                    {
                        Log.LogError("Non success status occurred calling get available controls: " + status);
                        if (status == StatusDataError)
                        {
                            // The raw query starts from currentBufferSize, which is still 4 unless
                            // an overflow reply updated it, and assigns both out parameters.
                            this.GetRawAvailableControls(currentBufferSize, out errorCode, out outBuffer);
                        }

                        // Thrown inside the try, so the catch below wraps this
                        // DriverAccessException in another one with a generic message and keeps it
                        // as the inner exception.
                        throw new DriverAccessException(String.Format("GetAvailableControls failed with driver status code {0}", status), status);
                    }

                    // The first four bytes are the code word; the whole buffer, records included,
                    // goes back to the caller for
                    // AcpiHardwareSerialization.FromGetAvailableControls to decode.
                    errorCode = BitConverter.ToUInt32(outBuffer, 0);
                }
            }
            catch (Exception ex)
            {
                // Every failure in this method is logged at important level, while the exception
                // text itself is only logged at information level.
                Log.LogImportant("System does not support current XTU BIOS Configuration");
                Log.LogInformation(ex + "Exception occurred retrieving available controls from ACPI driver");
                throw new DriverAccessException("Exception occurred retrieving available controls from ACPI driver", ex); 
            }
        }

        /// <summary>
        /// Returns the supported value list for a control ID.
        /// </summary>
        public void GetSupportedDiscreteValues(uint implementationType, out uint errorCode, out byte[] outBuffer)
        {
            try
            {
                using (Privilege.ElevatePrivileges(new[] { "SeSystemEnvironmentPrivilege" }))
                {
                    long status;
                    uint currentBufferSize = sizeof(uint);

                    outBuffer = new byte[currentBufferSize];

                    // implementationType is the request input, so the driver returns the value
                    // list for that one control; each control needs its own call and size
                    // exchange.
                    status = acpiDriver.DeviceIoControl(ctlCodeGetDiscreteValues, implementationType, ref outBuffer);

                    // _BUF has a length of 1, we will be getting an overflow
                    if (status == StatusBufferOverflow)
                    {
                        // Read as unsigned here, while GetAvailableControls reads signed and
                        // casts; for sizes below 2^31 both give the same value.
                        currentBufferSize = BitConverter.ToUInt32(outBuffer, 0);
                        Contract.Assert(currentBufferSize >= sizeof(uint), "Output buffer size must be large enough to hold an error code.");
                        outBuffer = new byte[currentBufferSize];
                        status = acpiDriver.DeviceIoControl(ctlCodeGetDiscreteValues, implementationType, ref outBuffer);
                    }

                    if (status != StatusSuccess)
                    {
                        Log.LogError("Non Success status occurred calling get discrete values: " + status);
                        if (status == StatusDataError)
                        {
                            // Same raw fallback as for controls, passing the control and the
                            // buffer size learned so far.
                            this.GetRawSupportedDiscreteValues(implementationType, currentBufferSize, out errorCode, out outBuffer);
                        }

                        throw new DriverAccessException(String.Format("GetSupportedDiscreteValues failed with driver status code {0}", status), status);
                    }

                    // errorCode comes from the 4-byte prefix; the records after it are left for
                    // AcpiHardwareSerialization.FromGetSupportedDiscreteValues.
                    errorCode = BitConverter.ToUInt32(outBuffer, 0);
                }
            }
            catch (Exception ex)
            {
                // Concatenating ex with a string uses the exception's full ToString text, stack
                // trace included, ahead of the message.
                Log.LogError(ex + "Exception occurred retrieving supported discrete values list from ACPI driver for control ID " + implementationType);
                throw new DriverAccessException("Exception occurred retrieving supported discrete values list from ACPI driver for control ID " + implementationType, ex);
            }
        }

        /// <summary>
        /// Returns the extreme memory profile (XMP) data for a given profile.
        /// </summary>
        public void GetXmpData(uint profileId, out uint errorCode, out byte[] outBuffer)
        {
            try
            {
                using (Privilege.ElevatePrivileges(new[] { "SeSystemEnvironmentPrivilege" }))
                {
                    long status;
                    uint currentBufferSize = sizeof(uint);

                    outBuffer = new byte[currentBufferSize];

                    // profileId is the request input, so each profile is fetched by its own call
                    // with its own two-step size exchange.
                    status = acpiDriver.DeviceIoControl(ctlCodeGetXmpData, profileId, ref outBuffer);

                    // _BUF has a length of 1, we will be getting an overflow
                    if (status == StatusBufferOverflow)
                    {
                        currentBufferSize = (uint)BitConverter.ToInt32(outBuffer, 0);
                        Contract.Assert(currentBufferSize >= sizeof(uint), "Output buffer size must be large enough to hold an error code.");
                        outBuffer = new byte[currentBufferSize];
                        status = acpiDriver.DeviceIoControl(ctlCodeGetXmpData, profileId, ref outBuffer);
                    }

                    if (status != StatusSuccess)
                    {
                        Log.LogError("Non success status occurred calling get XMP data: " + status);
                        if (status == StatusDataError)
                        {
                            // The raw XMP query gets the profile and the size learned so far, the
                            // same fallback pattern as the other two list queries.
                            this.GetRawXmpData(profileId, currentBufferSize, out errorCode, out outBuffer);
                        }

                        throw new DriverAccessException(String.Format("GetXmpData failed with driver status code {0}", status), status);
                    }

                    // The records after this prefix are decoded by
                    // AcpiHardwareSerialization.FromGetXmpData.
                    errorCode = BitConverter.ToUInt32(outBuffer, 0);
                }
            }
            catch (Exception ex)
            {
                Log.LogError( ex + "Exception occurred retrieving XMP data from ACPI driver for profile " + profileId);
                throw new DriverAccessException("Exception occurred retrieving XMP data from ACPI driver for profile " + profileId, ex);
            }
        }

        /// <summary>
        /// Returns the smi command value
        /// </summary>
        public uint GetSmiCommandValue()
        {
            try
            {
                using (Privilege.ElevatePrivileges(new[] { "SeSystemEnvironmentPrivilege" }))
                {
                    long status;
                    // Fixed 4-byte reply with no size exchange, so an overflow status here is
                    // simply a failure and throws.
                    byte[] outBuffer = new byte[4];

                    status = acpiDriver.DeviceIoControl(ctlCodeGetSmiCommandValue, null, ref outBuffer);

                    if (status != StatusSuccess)
                    {
                        Log.LogError("Non Success status occurred calling get smi command: " + status);

                        throw new DriverAccessException(String.Format("GetSmiCommandValue failed with driver status code {0}", status), status);
                    }

                    // The whole 4-byte reply is the value, read in machine byte order.
                    return BitConverter.ToUInt32(outBuffer, 0);
                }
            }
            catch (Exception ex)
            {
                Log.LogImportant("System does not support current XTU BIOS Configuration");
                Log.LogInformation(ex + "Exception occurred retrieving SMI command value from ACPI driver");
                throw new DriverAccessException("Exception occurred retrieving SMI command value from ACPI driver", ex);
            }
        }

        /// <summary>
        /// Executes an ACPI read for a control.
        /// </summary>
        public byte[] Read(uint implementationType, out uint errorCode)
        {
            try
            {
                using (Privilege.ElevatePrivileges(new[] { "SeSystemEnvironmentPrivilege" }))
                {
                    long status;
                    // Fixed 8-byte reply with no retry, so any status other than success, overflow
                    // included, throws.
                    byte[] outBuffer = new byte[8];

                    status = acpiDriver.DeviceIoControl(ctlCodeDeviceRead, implementationType, ref outBuffer);

                    if (status != StatusSuccess)
                    {
                        Log.LogError("Non Success status occurred calling real time acpi read: " + status);

                        throw new DriverAccessException(String.Format("Bios setting read failed with driver status code {0}", status), status);
                    }

                    // The first four bytes are copied into errorCode but stay in the returned
                    // buffer, so the caller gets all 8 bytes unparsed.
                    errorCode = BitConverter.ToUInt32(outBuffer, 0);

                    return outBuffer;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex + "Exception occurred retrieving ACPI real time info from driver for control ID " + implementationType);
                throw new DriverAccessException("Exception occurred retrieving ACPI real time info from driver for control ID " + implementationType, ex);
            }
        }

        /// <summary>
        /// Executes an ACPI real time write.
        /// </summary>
        public uint Write(uint implementationType, uint value, out uint errorCode)
        {
            // Locking on the instance makes concurrent writes through the same service run one at
            // a time; Read and the other queries take no lock.
            lock (this)
            {
                try
                {
                    // http://msdn.microsoft.com/en-us/library/windows/desktop/aa376207(v=vs.85).aspx
                    // Default
                    string[] privilegesAudit = { "SeAuditPrivilege" };

                    // https://msdn.microsoft.com/en-us/library/windows/desktop/aa446619(v=vs.85).aspx
                    // Default
                    string[] privilegesSystemEnvironment = { "SeSystemEnvironmentPrivilege" };

                    // Stop issue where Event ID 4703 is generated as the following privileges are not being granted before making the call to the ACPI driver.
                    Privilege.ElevatePrivileges(privilegesAudit);
                    Privilege.ElevatePrivileges(privilegesSystemEnvironment);

                    Log.LogInformation("About to elevate privileges prior to ACPI CDWR Write");


                    // Input layout: bytes 0 to 3 hold implementationType and bytes 4 to 7 hold
                    // value, both in machine byte order; for example, type 5 and value 300 give 05
                    // 00 00 00 2C 01 00 00 on a little-endian machine.
                    byte[] inputBuffer = new byte[8];
                    BitConverter.GetBytes(implementationType).CopyTo(inputBuffer, 0);
                    BitConverter.GetBytes(value).CopyTo(inputBuffer, 4);

                    // This overload takes explicit buffer sizes, a bytes-returned counter and a
                    // zero pointer; bytesReturned is not checked after the call.
                    uint bytesReturned = 0;
                    byte[] outputBuffer = new byte[4];

                    // Unlike the queries, this overload sends a real input buffer, so the driver
                    // receives both the control and the new value in one request.
                    long status = acpiDriver.DeviceIoControl(ctlCodeDeviceWrite, inputBuffer, (uint)inputBuffer.Length, ref outputBuffer, (uint)outputBuffer.Length, ref bytesReturned, IntPtr.Zero);

                    if (status != StatusSuccess)
                    {
                        Log.LogError("Non Success status occurred calling real time acpi write for control Id " + implementationType + " with value " + value + ": " + status);

                        throw new DriverAccessException(String.Format("Bios setting write failed with driver status code {0}", status), status);
                    }

                    // The 4-byte reply is stored in errorCode and also returned, so callers can
                    // use either one.
                    errorCode = BitConverter.ToUInt32(outputBuffer, 0);

                    return errorCode;
                }
                catch (Exception ex)
                {
                    // The logged text names the control and value, while the rethrown exception
                    // carries only a fixed message plus the inner exception.
                    Log.LogError(ex + "Exception occurred writing to acpi real time control Id: " + implementationType + " with value: " + value);
                    throw new DriverAccessException("ACPI Real Time Write failure (CDWR)", ex);
                }
            }
        }

        /// <summary>
        /// Gets the interface version of the driver.
        /// </summary>
        public uint GetInterfaceVersion()
        {
            try
            {
                using (Privilege.ElevatePrivileges(new[] { "SeSystemEnvironmentPrivilege" }))
                {
                    long status;
                    // Fixed 4-byte reply read as an unsigned version number, with no size exchange
                    // and no retry.
                    byte[] outBuffer = new byte[4];

                    status = acpiDriver.DeviceIoControl(ctlCodeGetInterfaceVersion, null, ref outBuffer);

                    if (status != StatusSuccess)
                    {
                        Log.LogError("Non Success status occurred retrieving interface version: " + status);

                        throw new DriverAccessException(String.Format("GetInterfaceVersion failed with driver status code {0}", status), status);
                    }

                    return BitConverter.ToUInt32(outBuffer, 0);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex + "Exception occurred retrieving interface version from ACPI driver");
                throw new DriverAccessException("Exception occurred retrieving interface version from ACPI driver", ex);
            }
        }

        /// <summary>
        /// Reads a 32-bit address from the driver into physicaladdress, using the same overflow
        /// retry as the list queries but no raw fallback.
        /// </summary>
        public void GetSmiPhysicalAddress(out uint errorCode, out uint physicaladdress)
        {
            try
            {
                // Assigned first so the out parameter has a value on the success path, where
                // nothing else sets it.
                errorCode = 0;

                using (Privilege.ElevatePrivileges(new[] { "SeSystemEnvironmentPrivilege" }))
                {
                    long status;
                    uint outSize = sizeof(uint);
                    byte[] outBuffer = new byte[4];

                    status = acpiDriver.DeviceIoControl(ctlCodeGetSMICommonBufferPhysicalAddress, null, ref outBuffer);

                    if (status == StatusBufferOverflow)
                    {
                        // Example: an overflow reply holding 8 gives an 8-byte retry buffer, of
                        // which only the first four bytes are used below.
                        outSize = (uint)BitConverter.ToInt32(outBuffer, 0);

                        Contract.Assert(outSize >= sizeof(uint), "Output buffer size must be large enough to hold an error code.");
                        outBuffer = new byte[outSize];
                        status = acpiDriver.DeviceIoControl(ctlCodeGetSMICommonBufferPhysicalAddress, null, ref outBuffer);
                    }

                    if (status != StatusSuccess)
                    {
                        Log.LogError("Non success status occurred calling get available controls: " + status);
                        if (status == StatusDataError)
                        {
                            // Only a data error status is copied into errorCode before the throw;
                            // the exception carries the same status value.
                            errorCode = (uint)status;
                        }

                        throw new DriverAccessException(String.Format("GetAvailableControls failed with driver status code {0}", status), status);
                    }

                    // The first four bytes are the address; anything after them in a larger retry
                    // buffer is ignored.
                    physicaladdress = BitConverter.ToUInt32(outBuffer, 0);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex + "Exception occurred retrieving available controls from ACPI driver");
                throw new DriverAccessException("Exception occurred retrieving available controls from ACPI driver", ex);
            }
            
        }

        /// <summary>
        /// Called only from GetAvailableControls after a data error; it repeats the size exchange
        /// with the raw control code, starting from the caller's size instead of 4.
        /// </summary>
        private void GetRawAvailableControls(uint bufferSize, out uint errorCode, out byte[] buffer)
        {
            try
            {
                using (Privilege.ElevatePrivileges(new[] { "SeSystemEnvironmentPrivilege" }))
                {
                    Contract.Assert(bufferSize >= sizeof(uint), "Output buffer size must be large enough to hold an error code.");
                    // The 4-byte floor keeps the buffer large enough for the ToUInt32 read at
                    // offset 0, even if a smaller size is passed in.
                    buffer = bufferSize >= sizeof(uint) ? new byte[bufferSize] : new byte[sizeof(uint)];

                    long status = acpiDriver.DeviceIoControl(ctlCodeGetRawAvailableControls, null, ref buffer);

                    if (status == StatusBufferOverflow)
                    {
                        // Example: with a caller size of 4 and an overflow reply holding 200, the
                        // retry buffer is 200 bytes; a second overflow is not retried.
                        bufferSize = (uint)BitConverter.ToInt32(buffer, 0);
                        Contract.Assert(bufferSize >= sizeof(uint), "Output buffer size must be large enough to hold an error code.");
                        buffer = new byte[bufferSize];
                        status = acpiDriver.DeviceIoControl(ctlCodeGetRawAvailableControls, null, ref buffer);
                    }

                    if (status != StatusSuccess)
                    {
                        Log.LogError("Non success status occurred calling get raw available controls: " + status);

                        throw new DriverAccessException(String.Format("GetRawAvailableControls failed with driver status code {0}", status), status);
                    }

                    // The raw reply also begins with the 4-byte code word, which is copied into
                    // errorCode; the buffer itself goes back through the out parameter.
                    errorCode = BitConverter.ToUInt32(buffer, 0);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex + "Exception occurred retrieving raw available controls from driver");
                throw new DriverAccessException("Exception occurred retrieving raw available controls from driver", ex);
            }
        }

        /// <summary>
        /// Called only from GetSupportedDiscreteValues after a data error; it sends the same
        /// control input under the raw control code.
        /// </summary>
        private void GetRawSupportedDiscreteValues(uint implementationType, uint bufferSize, out uint errorCode, out byte[] buffer)
        {
            try
            {
                using (Privilege.ElevatePrivileges(new[] { "SeSystemEnvironmentPrivilege" }))
                {
                    Contract.Assert(bufferSize >= sizeof(uint), "Output buffer size must be large enough to hold an error code.");
                    // The same 4-byte floor as in GetRawAvailableControls protects the read of the
                    // code word at offset 0.
                    buffer = bufferSize >= sizeof(uint) ? new byte[bufferSize] : new byte[sizeof(uint)];

                    long status = acpiDriver.DeviceIoControl(ctlCodeGetRawDiscreteValues, implementationType, ref buffer);

                    if (status == StatusBufferOverflow)
                    {
                        // Read as unsigned, matching GetSupportedDiscreteValues; the retry buffer
                        // takes exactly this size.
                        bufferSize = BitConverter.ToUInt32(buffer, 0);
                        Contract.Assert(bufferSize >= sizeof(uint), "Output buffer size must be large enough to hold an error code.");
                        buffer = new byte[bufferSize];
                        status = acpiDriver.DeviceIoControl(ctlCodeGetRawDiscreteValues, implementationType, ref buffer);
                    }

                    if (status != StatusSuccess)
                    {
                        Log.LogError("Non Success status occurred calling get raw discrete values: " + status);

                        throw new DriverAccessException(String.Format("GetRawSupportedDiscreteValues failed with driver status code {0}", status), status);
                    }

                    errorCode = BitConverter.ToUInt32(buffer, 0);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex + "Exception occurred retrieving raw supported discrete value list from driver for control ID " + implementationType);
                throw new DriverAccessException("Exception occurred retrieving raw supported discrete value list from driver for control ID " + implementationType, ex);
            }

        }

        /// <summary>
        /// Called only from GetXmpData after a data error; it sends the same profile input under
        /// the raw XMP control code.
        /// </summary>
        private void GetRawXmpData(uint profileId, uint bufferSize, out uint errorCode, out byte[] buffer)
        {
            try
            {
                using (Privilege.ElevatePrivileges(new[] { "SeSystemEnvironmentPrivilege" }))
                {
                    Contract.Assert(bufferSize >= sizeof(uint), "Output buffer size must be large enough to hold an error code.");
                    // The same 4-byte floor guarantees room for the code word even if the caller
                    // passed a smaller size.
                    buffer = bufferSize >= sizeof(uint) ? new byte[bufferSize] : new byte[sizeof(uint)];

                    long status = acpiDriver.DeviceIoControl(ctlCodeGetRawXmpData, profileId, ref buffer);

                    if (status == StatusBufferOverflow)
                    {
                        bufferSize = (uint)BitConverter.ToInt32(buffer, 0);
                        Contract.Assert(bufferSize >= sizeof(uint), "Output buffer size must be large enough to hold an error code.");
                        buffer = new byte[bufferSize];
                        status = acpiDriver.DeviceIoControl(ctlCodeGetRawXmpData, profileId, ref buffer);
                    }

                    if (status != StatusSuccess)
                    {
                        Log.LogError("Non success status occurred calling get raw XMP data: " + status);

                        throw new DriverAccessException(String.Format("GetRawXmpData failed with driver status code {0}", status), status);
                    }

                    // errorCode and the raw buffer both reach the caller only through the out
                    // parameters; any non-success status throws before this line.
                    errorCode = BitConverter.ToUInt32(buffer, 0);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex + "Exception occurred retrieving raw XMP data from ACPI driver for profile " + profileId);
                throw new DriverAccessException("Exception occurred retrieving raw XMP data from ACPI driver for profile " + profileId, ex);
            }
        }
    }

}
