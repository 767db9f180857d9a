/*
 * Both addresses start at 0 and are sent as 0 until SetSmiAddress and SetSmiPhysicalAddress are
 * called. ReadValues sends no payload and gets back a 4096-byte buffer. WriteValues sends the
 * settings buffer and returns the first four reply bytes as a uint. Both go through Submit, which
 * raises the system-environment privilege around the driver call and throws DriverAccessException
 * on a nonzero driver result.
 */
using System;
using System.Collections.Generic;
using BravaRex.Common;
using BravaRex.Common.Privileges;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Reads and writes the BIOS settings through an SMI raised by the BIOS driver. The request
    /// carries the SMI command port and the physical address of the SMI buffer, then the settings
    /// buffer; every driver call is kept in HardwareRecords.
    /// </summary>
    public class SmiHardwareService : ISmiHardwareService
    {
        private const uint SmiReadIoctl = 0x914;
        private const uint SmiWriteIoctl = 0x915;
        private const int ReadBufferSize = 4096;
        private static readonly string[] DriverPrivs = { "SeSystemEnvironmentPrivilege" };

        private readonly IDriverWrapper biosDriver;
        private readonly List<SmiDriverRecord> records = new List<SmiDriverRecord>();
        private uint smiAddress;
        private uint smiPhysicalAddress;

        public SmiHardwareService(IDriverWrapper biosDriver)
        {
            Contract.Assert(biosDriver != null, "biosDriver must not be null");
            this.biosDriver = biosDriver;
        }

        public List<SmiDriverRecord> HardwareRecords
        {
            get { return this.records; }
        }

        public void SetSmiAddress(uint address)
        {
            this.smiAddress = address;
        }

        public void SetSmiPhysicalAddress(uint address)
        {
            this.smiPhysicalAddress = address;
        }

        public byte[] ReadValues()
        {
            return this.Submit(SmiReadIoctl, new byte[0], ReadBufferSize);
        }

        public uint WriteValues(byte[] writeBuffer)
        {
            return BitConverter.ToUInt32(this.Submit(SmiWriteIoctl, writeBuffer, sizeof(uint)), 0);
        }

        private byte[] Submit(uint function, byte[] payload, int outputSize)
        {
            // Example: a 10-byte payload makes an 18-byte input, with the port in bytes 0 to 3,
            // the physical address in bytes 4 to 7 and the payload in bytes 8 to 17, each uint in
            // machine byte order.
            var input = new byte[8 + payload.Length];
            BitConverter.GetBytes(this.smiAddress).CopyTo(input, 0);
            BitConverter.GetBytes(this.smiPhysicalAddress).CopyTo(input, 4);
            payload.CopyTo(input, 8);
            var output = new byte[outputSize];
            uint bytesReturned = 0;
            uint code = DriverHelpers.CreateCode(function);
            long result;
            // The lock keeps driver calls and record appends from interleaving across threads.
            lock (this.records)
            {
                using (Privilege.ElevatePrivileges(DriverPrivs))
                {
                    result = this.biosDriver.DeviceIoControl(code, input, (uint)input.Length, ref output, (uint)output.Length, ref bytesReturned, IntPtr.Zero);
                }

                // The record is added before the status check, so failed calls are kept too; the
                // cast keeps only the port's low byte.
                this.records.Add(new SmiDriverRecord { ControlCode = (int)code, InputData = input, OutputData = output, ReturnValue = result, SmiPortValue = (byte)this.smiAddress });
            }

            if (result != 0)
            {
                throw new DriverAccessException(string.Format("SMI request 0x{0:X} failed with driver status code {1}", function, result), result);
            }

            return output;
        }
    }
}
