/*
 * Issues SMI requests through a driver's DeviceIoControl interface. Each public method picks a
 * sub-function byte and hands it to GenericSmiRead or GenericSmiWrite. Both helpers raise the
 * listed privileges and fill a packed InputData request with the port, the fixed function number,
 * the sub-function and an input value. They serialize that request and send it with the read or
 * write IOCTL code. A non-zero driver return code, or a non-zero error status in the reply, is
 * logged and thrown as DriverAccessException, and any other exception is wrapped in one. The only
 * state is the injected driver wrapper.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using BravaRex.Common;
using BravaRex.Common.Privileges;

namespace BravaRex.HardwareServices
{
    public class EvritraSmiService: IEvritraSmiService
    {
        private readonly IDriverWrapper driverWrapper;
        /// <summary>
        /// Written into the SmiFunction field of every request, so only the sub-function byte tells
        /// the operations apart.
        /// </summary>
        private const uint EvritraFunctionNumber = 0x534D0940;

        public EvritraSmiService(IDriverWrapper driverWrapper)
        {
            Contract.Assert(driverWrapper != null, "driverWrapper must not be null");
            this.driverWrapper = driverWrapper;
        }

        /// <summary>
        /// Reads and writes go to different IOCTL codes. Reads expect an 8-byte OutputData reply,
        /// while writes expect a single 4-byte status.
        /// </summary>
        private static readonly uint ReadIoctlCode = DriverHelpers.CreateCode(2337u);
        private static readonly uint WriteIoctlCode = DriverHelpers.CreateCode(2338u);
        private static readonly string[] DriverPrivs = { "SeSystemEnvironmentPrivilege" };

        /// <summary>
        /// Selectors for InputData.SubFunction. The three getters use 0x11, 0x20 and 0x30 with the
        /// read path, and only the LED setter uses 0x10 with the write path.
        /// </summary>
        private const byte SetLedColorSubFunction = 0x10;
        private const byte GetLedColorSubFunction = 0x11;
        private const byte GetMaxProfileSubFunction = 0x20;
        private const byte GetIdentitySubFunction = 0x30;

        /// <summary>
        /// Request layout sent to the driver. Explicit offsets with Pack = 1 leave no padding:
        /// Length at 0–3, PortAddress at 4–5, SmiFunction at 6–9, SubFunction at 10, InputValue at
        /// 11–14 and the two reserved words at 15–22. That makes the buffer 23 bytes, which is the
        /// size Length carries.
        /// </summary>
        [SuppressMessage("Microsoft.Portability", "CA1900:ValueTypeFieldsShouldBePortable",Justification = "Item doesn't need to be portable")]
        [SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes",  Justification = "Struct is not compared")]
        [StructLayout(LayoutKind.Explicit, Pack = 1)]
        public struct InputData
        {
            [FieldOffset(0)]
            public uint Length;

            [FieldOffset(4)]
            public ushort PortAddress;

            [FieldOffset(6)]
            public uint SmiFunction;

            [FieldOffset(10)]
            public byte SubFunction;

            [FieldOffset(11)]
            public uint InputValue;

            [FieldOffset(15)]
            public uint Reserved1;

            [FieldOffset(19)]
            public uint Reserved2;
        }

        /// <summary>
        /// Reply layout read by GenericSmiRead: a 4-byte status at offset 0, where any non-zero
        /// value counts as failure, followed by the 4-byte result the getters return.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Struct is not compared")]
        [SuppressMessage("Microsoft.Portability", "CA1900:ValueTypeFieldsShouldBePortable", Justification = "Item doesn't need to be portable")]
        [StructLayout(LayoutKind.Explicit, Pack = 1)]
        public struct OutputData
        {
            [FieldOffset(0)]
            public uint ErrorStatus;

            [FieldOffset(4)]
            public uint ReadData;
        }

        /// <summary>
        /// Each getter returns only ReadData, and failures arrive as DriverAccessException rather
        /// than as a special return value.
        /// </summary>
        public uint GetSystemIdentity(ushort port)
        {
            return GenericSmiRead(GetIdentitySubFunction, port).ReadData;
        }

        public uint GetMaximumProfile(ushort port)
        {
            return GenericSmiRead(GetMaxProfileSubFunction, port).ReadData;
        }

        public uint GetActiveLedColor(ushort port)
        {
            return GenericSmiRead(GetLedColorSubFunction, port).ReadData;
        }

        /// <summary>
        /// The colour code travels in InputValue. Nothing is returned, so success shows only as the
        /// absence of an exception.
        /// </summary>
        public void SetActiveLedColor(ushort port, uint colorCode)
        {
            GenericSmiWrite(SetLedColorSubFunction, port, colorCode);
        }

        /// <summary>
        /// In the write path InputValue carries the caller's value. The reply is a bare uint status
        /// rather than an OutputData, which is why the output buffer below holds just 4 bytes.
        /// </summary>
        private void GenericSmiWrite(byte subFunction, ushort port, uint inputValue)
        {
            try
            {
                using (Privilege.ElevatePrivileges(DriverPrivs))
                {
                    InputData inputData = new InputData
                                              {
                                                  Length = (uint) Marshal.SizeOf(typeof (InputData)),
                                                  PortAddress = port,
                                                  SmiFunction = EvritraFunctionNumber,
                                                  SubFunction = subFunction,
                                                  InputValue = inputValue,
                                                  Reserved1 = 0,
                                                  Reserved2 = 0
                                              };

                    // Serialize our IN buffer
                    byte[] bufferSend = StructSerializer.RawSerialize(inputData);
                    byte[] cbBytes2Return = new byte[Marshal.SizeOf(typeof (uint))];
                    uint cbReturned = 0;

                    long result = driverWrapper.DeviceIoControl(
                        WriteIoctlCode,
                        bufferSend,
                        (uint) bufferSend.Length,
                        ref cbBytes2Return,
                        (uint) cbBytes2Return.Length,
                        ref cbReturned,
                        IntPtr.Zero);

                    // There are two separate failure checks: first the return code of the call
                    // itself, then the status word the driver wrote into the output buffer.
                    if (result != 0)
                    {
                        Log.LogError("Evritra SMI Write Failed - Return Code: {0:X}h", result);
                        throw new DriverAccessException("Non-zero result code received during Evritra SMI write");
                    }

                    // The four status bytes are read as a uint, and zero means the SMI succeeded.
                    uint outputValue = BitConverter.ToUInt32(cbBytes2Return, 0);
                    if (outputValue != 0)
                    {
                        Log.LogError("Evritra SMI Write Failed - Error status non-zero: {0:X}h", outputValue);
                        throw new DriverAccessException("Non-zero error status code received during Evritra SMI write");
                    }
                }
            }
            catch (DriverAccessException)
            {
                // DriverAccessException is rethrown unchanged so the two specific failures above
                // are not logged and wrapped a second time by the general handler below.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, such as privilege elevation or serialization, is logged and
                // wrapped so callers need to catch only DriverAccessException.
                Log.LogError(ex + "Exception encountered attempting to perform an SMI");
                throw new DriverAccessException("Evritra SMI Failed", ex);
            }
        }

        /// <summary>
        /// Builds the same request as the write path, but InputValue is zero and the output buffer
        /// is sized to OutputData (8 bytes), so the result word comes back alongside the status.
        /// </summary>
        private OutputData GenericSmiRead(byte subFunction, ushort port)
        {
            try
            {
                using (Privilege.ElevatePrivileges(DriverPrivs))
                {
                    InputData inputData = new InputData
                                              {
                                                  Length = (uint) Marshal.SizeOf(typeof (InputData)),
                                                  PortAddress = port,
                                                  SmiFunction = EvritraFunctionNumber,
                                                  SubFunction = subFunction,
                                                  InputValue = 0,
                                                  Reserved1 = 0,
                                                  Reserved2 = 0
                                              };

                    // Serialize our IN buffer
                    byte[] bufferSend = StructSerializer.RawSerialize(inputData);

                    // OUT buffers
                    byte[] cbBytes2Return = new byte[Marshal.SizeOf(typeof (OutputData))];
                    uint cbReturned = 0;

                    long result = driverWrapper.DeviceIoControl(
                        ReadIoctlCode,
                        bufferSend,
                        (uint) bufferSend.Length,
                        ref cbBytes2Return,
                        (uint) cbBytes2Return.Length,
                        ref cbReturned,
                        IntPtr.Zero);

                    if (result != 0)
                    {
                        Log.LogError("Evritra SMI Read Failed - Return Code: {0:X}h", result);
                        throw new DriverAccessException("Non-zero result code received during Evritra SMI Read");
                    }

                    OutputData outData = StructSerializer.RawDeserialize<OutputData>(cbBytes2Return, 0);
                    // ReadData is returned only when ErrorStatus is zero.
                    if (outData.ErrorStatus != 0)
                    {
                        Log.LogInformation("LOKOC SMI - Non-zero error code returned - {0:X}h", outData.ErrorStatus);
                        throw new DriverAccessException("Non-zero error code received during LOKOC SMI");
                    }
                    
                    return outData;
                }
            }
            catch (DriverAccessException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Log.LogError(ex + "Exception encountered attempting to perform an SMI");
                throw new DriverAccessException("Evritra SMI Failed", ex);
            }
        }
    }
}
