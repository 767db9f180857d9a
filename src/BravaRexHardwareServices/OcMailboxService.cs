namespace BravaRex.HardwareServices
{
    using System;
    using BravaRex.Common;
    using BravaRex.Common.Privileges;

    /// <summary>
    /// Service to read and write the OC mailbox
    /// </summary>
    public class OcMailboxService : IOcMailboxService, IDisposable
    {
        /// <summary>
        /// Mailbox IOCTL IDs
        /// </summary>
        private const uint OcMailBoxIoctl = 0x917;

        /// <summary>
        /// Gfx driver reset routine IOCTL ID
        /// </summary>
        private const uint GfxDriverResetRequestIoctl = 0x920;

        /// <summary>
        /// Error code for pending condition
        /// </summary>
        private const long ErrorIOPendingCode = 997;

        /// <summary>
        /// Windows Access Denied error code
        /// </summary>
        private const uint AccessDeniedCode = 5;

        /// <summary>
        /// Error code for an incomplete IO
        /// </summary>
        private const uint ErrorIOIncomplete = 996;

        /// <summary>
        /// IO operation aborted error code
        /// </summary>
        private const uint ErrorOperationAborted = 995;

        // Constants
        /// <summary>
        /// MSR address of OC mailbox
        /// </summary>
        private const uint OcMailBoxAddress = 0x150;

        /// <summary>
        /// MSR reserved bits
        /// </summary>
        private const byte Reserved = 0x80;

        /// <summary>
        /// Length of the wait for the ready busy bit to be set or released (in milliseconds)
        /// </summary>
        private const int ReadyBusyBitWaitTimeout = 100;

        /// <summary>
        /// Sleep duration to use for the wait thread polling the ready busy bit
        /// </summary>
        private const int ReadyBusyPollThreadSleepDuration = 1;

        /// <summary>
        /// Maximum number of times to poll the ready busy bit before giving up
        /// </summary>
        private const int ReadyBusyMaxPollCount = 5;

        /// <summary>
        /// MSR reserved bits
        /// </summary>
        private const ulong ReservedUlong = 0x8000000000000000;

        /// <summary>
        /// AVX write control mask bit
        /// </summary>
        private const ulong AvxControlWriteMask = 0xFFFFFFFFFFFFFFE0;

        /// <summary>
        /// Handle to driver
        /// </summary>
        private IDriverWrapper biosDriver;

        /// <summary>
        /// MSR service handle for talking to biosdriver
        /// </summary>
        private IMsrService msrService;

        /// <summary>
        /// Ready busy bit enum
        /// </summary>
        private ReadBusyBit readyBusyBit;

        /// <summary>
        /// Initializes a new instance of the OcMailboxService class.
        /// </summary>
        /// <param name="driver">Driver wrapper to the BIOS driver to use for communicating with the OC Mailbox</param>
        /// <param name="service">The MsrService to use for performing MSR operations</param>
        public OcMailboxService(IDriverWrapper driver, IMsrService service)
        {
            // Neither dependency is checked for null; the first mailbox call would fail on a null
            // one.
            this.biosDriver = driver;
            this.msrService = service;
        }

       /// <summary>
       /// Submits a read command to the OC mailbox.
       /// </summary>
       /// <param name="command">Mailbox command</param>
       /// <param name="param1">Mailbox first parameter</param>
       /// <param name="param2">Mailbox second parameter</param>
       /// <returns>The result of the mailbox read</returns>
        public uint ReadMailbox(byte command, byte param1, byte param2)
        {
            // ulong.MaxValue is used as the affinity for single-core calls; it is only logged
            // there because the single-core path ignores it.
            MailboxResponse response = this.SubmitMailboxCommand(true, false, command, param1, param2, ulong.MaxValue, 0);
            return response.Data;
        }

       /// <summary>
       /// Submits a multi core read command to the OC mailbox.
       /// </summary>
       /// <param name="command">Mailbox command</param>
       /// <param name="param1">Mailbox first parameter</param>
       /// <param name="param2">Mailbox second parameter</param>
       /// <param name="affinity">The cores to execute the read on</param>
       /// <returns>The result of the mailbox read</returns>
        public uint ReadMultiCoreMailbox(byte command, byte param1, byte param2, ulong affinity)
        {
            MailboxResponse response = this.SubmitMailboxCommand(true, true, command, param1, param2, affinity, 0);
            return response.Data;
        }

       /// <summary>
       /// Read from the OC Mailbox
       /// </summary>
       /// <param name="command">Mailbox command</param>
       /// <param name="param1">Mailbox first parameter</param>
       /// <param name="param2">Mailbox second parameter</param>
       /// <returns>The completion code of the mailbox read</returns>
        public uint ReadMailboxForCompletionCode(byte command, byte param1, byte param2)
        {
            MailboxResponse response = this.SubmitMailboxCommand(true, false, command, param1, param2, ulong.MaxValue, 0);
           // When the mailbox command fails, MailboxCommandHelper does not rethrow, so the
           // completion code it sets is returned here.
           return response.CompletionCode;
        }

       /// <summary>
       /// Submits a write command to the OC mailbox.
       /// </summary>
       /// <param name="data">The data to write to the mailbox</param>
       /// <param name="command">Mailbox command</param>
       /// <param name="param1">Mailbox first parameter</param>
       /// <param name="param2">Mailbox second parameter</param>
       /// <returns>The result of the mailbox write</returns>
        public uint WriteMailbox(ulong data, byte command, byte param1, byte param2)
        {
            // Writes return the completion code instead of the data.
            MailboxResponse response = this.SubmitMailboxCommand(false, false, command, param1, param2, ulong.MaxValue, data);
           return response.CompletionCode;
        }

       /// <summary>
       /// Submits a multi core write command to the OC mailbox.
       /// </summary>
       /// <param name="data">The data to write to the mailbox</param>
       /// <param name="command">Mailbox command</param>
       /// <param name="param1">Mailbox first parameter</param>
       /// <param name="param2">Mailbox second parameter</param>
       /// <param name="affinity">The cores to execute the write on</param>
       /// <returns>The result of the mailbox write</returns>
        public uint WriteMultiCoreMailbox(ulong data, byte command, byte param1, byte param2, ulong affinity)
        {
            MailboxResponse response = this.SubmitMailboxCommand(false, true, command, param1, param2, affinity, data);
            return response.CompletionCode;
        }

        /// <summary>
        /// Destroys the OC mailbox.
        /// </summary>
        public void Dispose()
        {
            // Calls the protected Dispose method with instructions to dispose of the managed objects as well
            this.Dispose(true);

            // We take this object off of the finalizer queue to prevent finalization code for this object from executing a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Destroys the OC mailbox.
        /// </summary>
        /// <param name="disposing">Flag indicating whether this method is called explicitly or through the garbage collector</param>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Builds and provides commands to send to the OC Mailbox in an atomic fashion
        /// </summary>
        /// <param name="isReadOnly">Flag indicating whether the operation is read-only or read-write</param>
        /// <param name="isMultiCore">Flag indicating multi core</param>
        /// <param name="command">Mailbox command</param>
        /// <param name="param1">Mailbox first parameter</param>
        /// <param name="param2">Mailbox second parameter</param>
        /// <param name="affinity">Flag to indicate the cores this operation should be applied against</param>
        /// <param name="data">Data to write if it's a write operation</param>
        /// <returns>Data read if it was a read or the result of the operation if it was a write</returns>
        private MailboxResponse SubmitMailboxCommand(bool isReadOnly, bool isMultiCore, byte command, byte param1, byte param2, ulong affinity, ulong data)
        {
            MailboxResponse response = default(MailboxResponse);
            string readOrWrite = isReadOnly ? "Read" : "Write";
            // The data is shown for writes and "N/A" for reads, which carry none.
            string logValue = isReadOnly ? "N/A" : string.Format("0x{0:X}", data);

            // Workaround for AVXYRATIO
            if (!isReadOnly && command == (byte)MailboxCommand.WriteRatioOffset)
            {
                data = AvxControlWriteMask & data;
            }

            // The packed layout sets bit 63 (run/busy), command in bits 32-39, param1 in 40-47,
            // param2 in 48-55 and data in the low bits. Data wider than 32 bits is ORed into the
            // command fields, so callers must keep it to 32 bits.
            ulong writeControl = ReservedUlong | (((ulong)command) << 32) | (((ulong)param1) << 40) | (((ulong)param2) << 48) | data;

            Log.LogInformation("OC_MAILBOX {0} for Command 0x{1:X}, Param1 0x{2:X}, Param2 0x{3:X}, Affinity 0x{4:X}, Value {5} = 0x{6:X}", readOrWrite, command.ToString("X"), param1.ToString("X"), param2.ToString("X"), affinity, logValue, writeControl);

            try
            {
                // MailboxCommandHelper catches its own failures, so a failed command reaches here
                // as a response with a nonzero completion code, not as an exception.
                response = this.MailboxCommandHelper(writeControl, isMultiCore, affinity);
                Log.LogInformation("{0} OC mailbox command returned data 0x{1:X}, completion code 0x{2:X}", readOrWrite, response.Data, response.CompletionCode);

                if (!isReadOnly && command == (byte)MailboxCommand.WriteRuntimeCommands)
                {
                    // The graphics driver is told only for runtime writes with param1 1 or 3, and
                    // only after the mailbox write returns, whatever the completion code.
                    if (param1 == 0x1 || param1 == 0x3)
                    {
                        Log.LogInformation("Notifying graphics driver of GT domain change via IOCTL call");
                        this.NotifyGraphicsChangeToDriver(writeControl);
                    }
                }
            }
            catch (Exception e)
            {
                string ex = string.Format("Exception during {0} for OC_MAILBOX Command 0x{1:X}, Param1 0x{2:X}, Param2 0x{3:X}, Value {4}", readOrWrite, command.ToString("X"), param1.ToString("X"), param2.ToString("X"), logValue);
                Log.LogCritical(e, ex);

                // In practice only a failed graphics notification or a logging error reaches this
                // catch.
                throw new DriverAccessException(ex, e);
            }

            return response;
        }

        /// <summary>
        /// Performs the necessary steps to submit an atomic command through the OC Mailbox and retrieve any results
        /// </summary>
        /// <param name="writeControl">packed value containing the command to execute</param>
        /// <param name="multiCoreMailbox">flag specifying if it's a multi core mailbox query</param>
        /// <param name="affinity">multi core affinity of mailbox queries</param>
        /// <returns>Results container filled based if execution was successful</returns>
        private MailboxResponse MailboxCommandHelper(ulong writeControl, bool multiCoreMailbox, ulong affinity)
        {
            MailboxResponse response;
            lock (this)
            {
                // The response starts as MailboxFailure so that any failure below leaves a nonzero
                // completion code.
                response = new MailboxResponse { Data = 0, CompletionCode = ((byte)MailboxCompletionCode.MailboxFailure) };
                try
                {
                    Log.LogInformation("Waiting for ready bit");

                    uint result = 0;
                    // The mailbox must be idle before a new command is written; otherwise it could
                    // overwrite one still running.
                    if (!this.PollReadyBusyBit())
                    {
                        Log.LogError("ReadyBusy bit polling timeout");
                        throw new DriverAccessException("ReadyBusy bit polling timeout");
                    }

                    Log.LogInformation("Ready bit notification received. Begin MSR command write");

                    if (multiCoreMailbox)
                    {
                        // An AND mask of all ones keeps every bit, so each selected core ends up
                        // with the full packed command ORed in.
                        result = this.msrService.WriteRawMultiCoreMsr(OcMailBoxAddress, affinity, 0xFFFFFFFFFFFFFFFF, writeControl);
                    }
                    else
                    {
                        result = this.msrService.WriteRawMsr(OcMailBoxAddress, writeControl);
                    }

                    // result will be 0 if write succeeded
                    if (result != 0)
                    {
                        Log.LogError("OC_MAILBOX command write to driver failed.");
                        throw new DriverAccessException("OC_MAILBOX command write failed");
                    }

                    Log.LogInformation("Waiting for ready bit");

                    // Poll for ready busy bit to go low to indicate runbusy service has completed;
                    if (!this.PollReadyBusyBit())
                    {
                        Log.LogError("ReadyBusy bit polling timeout");
                        throw new DriverAccessException("ReadyBusy bit polling timeout");
                    }

                    Log.LogInformation("Ready bit notification received. Begin MSR result read");

                    // Read the mailbox MSR to get the result of the command
                    ulong readValue = this.msrService.ReadRawMsr(OcMailBoxAddress);

                    // Completion code is bits 32-39 and data is the low 32 bits of the register
                    // read back; the data is kept only when the command completed.
                    response.CompletionCode = (uint)((readValue >> 32) & 0xFF);
                    response.Data = response.CompletionCode == 0 ? (uint)readValue : 0;
                    Log.LogInformation("Completion code = " + response.CompletionCode);
                    Log.LogInformation("Data received = " + response.Data.ToString("X"));

                    if (response.CompletionCode != 0)
                    {
                        // A nonzero code is thrown and then swallowed by the catch below, which
                        // only logs; the response, with this code and data 0, is still returned.
                        throw new DriverAccessException("OC_MAILBOX write did not complete successfully");
                    }
                }
                catch (Exception e)
                {
                    // Timeouts and write failures also end here; the caller only sees them through
                    // the MailboxFailure completion code.
                    Log.LogError(e + "Exception thrown during mailbox command submission");
                }
            }

            return response;
        }

        /// <summary>
        /// Polls the RunBusy bit until it's transition to indicate the send command has been completed.
        /// </summary>
        /// <returns>True if mailbox is ready, false if timeout</returns>
        private bool PollReadyBusyBit()
        {
            // Polling does at most 1 + ReadyBusyMaxPollCount = 6 reads, with a sleep of
            // ReadyBusyPollThreadSleepDuration before each re-read.
            ulong readValue = 0;

            // Read until ready busy bit goes low to indicate run busy service for OC mailbox is done
            try
            {
                // Read the busy bit from the mailbox MSR
                readValue = this.msrService.ReadRawMsr(OcMailBoxAddress);
                // Bit 63 is the run/busy flag: 1 means a command is still running.
                readValue = (readValue >> 63) & 1;
                this.readyBusyBit = readValue == 1 ? ReadBusyBit.Busy : ReadBusyBit.Ready;

                for (int pollCount = 0; this.readyBusyBit == ReadBusyBit.Busy && pollCount < ReadyBusyMaxPollCount; pollCount++)
                {
                    System.Threading.Thread.Sleep(ReadyBusyPollThreadSleepDuration);
                    // Read the busy bit from the mailbox MSR
                    readValue = this.msrService.ReadRawMsr(OcMailBoxAddress);
                    readValue = (readValue >> 63) & 1;
                    this.readyBusyBit = readValue == 1 ? ReadBusyBit.Busy : ReadBusyBit.Ready; 
                }
                
                if (this.readyBusyBit == ReadBusyBit.Ready)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                Log.LogError(e.ToString());
                // The inner exception is logged but not attached, so only the message reaches the
                // caller.
                throw new DriverAccessException("Exception thrown in working thread while trying to poll the OC_MAILBOX ReadyBust bit.");
            }

            return false;
        }

        /// <summary>
        /// Sends a specific command to the driver to be run by the driver's working thread
        /// </summary>
        /// <param name="command">OC Mailbox command packed value to send as graphics callback</param>
        private void NotifyGraphicsChangeToDriver(ulong command)
        {
            Log.LogInformation("About to make call to IOCBios Driver to execute the OC_MAILBOX Gfx change callback.");
            try
            {
                // This uses the mailbox IOCTL, not GfxDriverResetRequestIoctl.
                uint dwIoControlCode = DriverHelpers.CreateCode(OcMailBoxIoctl);

                byte[] lpInBuffer = new byte[8];
                // The packed command is written little-endian, byte by byte, so the driver
                // receives the same 64-bit value that went to the MSR.
                lpInBuffer[0] = (byte)command;
                lpInBuffer[1] = (byte)(command >> 8);
                lpInBuffer[2] = (byte)(command >> 16);
                lpInBuffer[3] = (byte)(command >> 24);
                lpInBuffer[4] = (byte)(command >> 32);
                lpInBuffer[5] = (byte)(command >> 40);
                lpInBuffer[6] = (byte)(command >> 48);
                lpInBuffer[7] = (byte)(command >> 56);
                uint inBufferSize = (uint)lpInBuffer.Length;
                byte[] lpOutBuffer = new byte[sizeof(ulong)];
                uint outBufferSize = (uint)lpOutBuffer.Length;
                uint bytesReturned = 0;
                IntPtr overlapped = IntPtr.Zero;
                string[] requiredPrivileges = new[] { "SeSystemEnvironmentPrivilege" };
                Log.LogInformation("About to elevate privileges prior to Graphics write callback notification");
                using (Privilege.ElevatePrivileges(requiredPrivileges))
                {
                    long result = this.biosDriver.DeviceIoControl(dwIoControlCode, lpInBuffer, inBufferSize, ref lpOutBuffer, outBufferSize, ref bytesReturned, overlapped);

                    if (result != 0)
                    {
                        Log.LogError("Non success returned from driver when attempting to submit OC_MAILBOX command. result: {0}", result);
                        throw new DriverAccessException("Driver query failed for submit OC_MAILBOX command.");
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogError(e + string.Format("Exception occurred submitting command to OC_MAILBOX from driver."));
                throw new DriverAccessException(string.Format("Exception occurred submitting command to OC_MAILBOX from driver."), e);
            }
        }

        /// <summary>
        /// Enum to specify the reset request type
        /// </summary>
        private enum GfxResetRequestType : uint
        {
            /// <summary>
            /// Represent a call to request graphics reset
            /// </summary>
            NewRequest = 0x1,

            /// <summary>
            /// Represent a call to cancel last graphics reset
            /// </summary>
            DeleteCurrPendingRequestIfOne = 0x2,
        }
        
        /// <summary>
        /// Represents the response back from the OC Mailbox
        /// </summary>
        private struct MailboxResponse
        {
            /// <summary>
            /// Gets or sets command completion code
            /// </summary>
            public uint CompletionCode;

            /// <summary>
            /// Gets or sets mailbox response data. This value is only valid if CompletionCode is 0.
            /// </summary>
            public uint Data;
        }

        /// <summary>
        /// Enum to represent the state of the busy bit
        /// </summary>
        private enum ReadBusyBit
        {
            /// <summary>
            /// Mailbox is ready for new command
            /// </summary>
            Ready = 0,

            /// <summary>
            /// Mailbox is busy
            /// </summary>
            Busy = 1
        }
    }
}
