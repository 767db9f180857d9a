namespace BravaRex.HardwareServices
{
    using System;
    using System.Collections.Generic;
    using BravaRex.Common;
    using BravaRex.Common.Privileges;

    /// <summary>
    /// Service to read and write raw MSRs
    /// </summary>
    public class MsrService : IMsrService
    {
        /// <summary>
        /// IOCTL function for CPUID reads with function and subfunction
        /// </summary>
        private const uint CpuInfoReadRetrieveIoctl = 0x90D;

        /// <summary>
        /// IOCTL function for single MSR reads
        /// </summary>
        private const uint MsrReadIoctl = 0x908;

        /// <summary>
        /// IOCTL function for single MSR writes
        /// </summary>
        private const uint MsrWriteIoctl = 0x90C;

        /// <summary>
        /// IOCTL flag for multi cpu concurrent writes
        /// </summary>
        private const uint MsrMultiCoreWriteIoctl = 0x910;

        /// <summary>
        /// IOCTL flag for multi cpu concurrent reads
        /// </summary>
        private const uint MsrMultiCoreReadIoctl = 0x911;

        /// <summary>
        /// IOCTL flag for Version
        /// </summary>
        private const uint VersionIoctl = 0x801;

        /// <summary>
        /// IOCTL flag for per core CPU Info requests
        /// </summary>
        private const uint CpuInfoPerCoreIoctl = 0x912;

        /// <summary>
        /// Driver wrapper used to access the driver
        /// </summary>
        private IDriverWrapper biosDriver;

        /// <summary>
        /// Contains the IOCTL version of the Bios Driver.
        /// </summary>
        private string driverVersion;

        /// <summary>
        /// Initializes a new instance of the MsrService class.
        /// </summary>
        public MsrService()
            : this(IoC.Resolve<MsrDriverWrapper>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the MsrService class.
        /// </summary>
        /// <param name="driver">driver wrapper to use</param>
        public MsrService(IDriverWrapper driver)
        {
            // The wrapper is stored without a null check, so a null driver only surfaces on the
            // first call that uses it.
            this.biosDriver = driver;
            // An empty string marks the version as not yet read; the Version getter queries the
            // driver again while it stays empty.
            this.driverVersion = string.Empty;
        }

        /// <summary>
        /// Gets driver version.
        /// </summary>
        public string Version
        {
            get
            {
                // Double-checked lock: the outer test skips locking once a version is cached, and
                // the inner test stops two threads that both saw it empty from querying twice.
                if (string.IsNullOrEmpty(this.driverVersion))
                {
                    lock (this)
                    {
                        if (string.IsNullOrEmpty(this.driverVersion))
                        {
                            uint controlCode = DriverHelpers.CreateCode(MsrService.VersionIoctl);
                            long ptrResult = 0;
                            long ntStatus = -1;
                            try
                            {
                                // An exception here is only logged; ntStatus then stays nonzero, so
                                // no version is cached and a later read tries again.
                                ntStatus = this.biosDriver.DeviceIoControl(controlCode, out ptrResult);
                            }
                            catch (Exception e)
                            {
                                Log.LogError(e + "Exception occurred querying driver for version");
                            }

                            if (ntStatus == 0)
                            {
                                this.driverVersion = string.Format("{0}.{1}.{2}.{3}", (ptrResult & 0xFF000000) >> 24, (ptrResult & 0x00FF0000) >> 16, (ptrResult & 0x0000FF00) >> 8, ptrResult & 0x000000FF);
                            }
                        }
                    }
                }

                // This is an empty string when the driver returned a nonzero status, and a later
                // read tries again.
                return this.driverVersion;
            }
        }

        /// <summary>
        /// Read from the CPUID instruction
        /// </summary>
        /// <param name="cpuInfoType">expecting output from the CPU</param>
        /// <returns>Return CPUID value</returns>
        public List<uint> ReadCpuInfo(uint cpuInfoType)
        {
            // Subfunction 0 is sent as the ECX input.
            return this.ReadCpuInfoRetrieve(cpuInfoType, 0);
        }

        /// <summary>
        /// Read from the CPUID instruction
        /// </summary>
        /// <param name="cpuFunctionInfoType">Expected index to populate for EAX input to CPUID</param>
        /// <param name="cpuSubfunctionInfoType">Expected index to populate for ECX input to CPUID</param>
        /// <returns>Return CPUID value</returns>
        public List<uint> ReadCpuInfoRetrieve(uint cpuFunctionInfoType, uint cpuSubfunctionInfoType)
        {
            // Calls on one instance run one at a time, and this lock is the same one taken by the
            // MSR, per-core and multi-core calls in this class.
            lock (this)
            {
                try
                {
                    using (Privilege.ElevatePrivileges(new[] { "SeSystemEnvironmentPrivilege" }))
                    {
                        uint dwIoControlCode = DriverHelpers.CreateCode(CpuInfoReadRetrieveIoctl);
                        byte[] lpInBuffer = StructSerializer.RawSerialize(new CpuIdReadRetrieve { FunctionInfoType = cpuFunctionInfoType, SubfunctionInfoType = cpuSubfunctionInfoType });
                        uint inBufferSize = (uint)lpInBuffer.Length;
                        // A default structure is serialized only to get an output buffer of the
                        // right size; the driver fills it in place.
                        CpuIdReadRetrieve dummy = new CpuIdReadRetrieve();
                        byte[] lpOutBuffer = StructSerializer.RawSerialize(dummy);
                        uint outBufferSize = (uint)lpOutBuffer.Length;
                        uint bytesReturned = 0;
                        IntPtr overlapped = IntPtr.Zero;

                        long result = this.biosDriver.DeviceIoControl(dwIoControlCode, lpInBuffer, inBufferSize, ref lpOutBuffer, outBufferSize, ref bytesReturned, overlapped);
                        // Any nonzero status is treated as failure, and the throw is wrapped again
                        // by the catch below.
                        if (result != 0)
                        {
                            Log.LogError("Non success returned from driver when attempting to ReadCpuInfoRetrieve");
                            throw new DriverAccessException("Driver query failed for cpu info");
                        }

                        dummy = StructSerializer.RawDeserialize<CpuIdReadRetrieve>(lpOutBuffer, 0);

                        List<uint> resultValues = new List<uint>();

                        // Always return at least one value if we returned success.
                        // Only add additional values retrieved from the system if the bytes returned were enough to contain them
                        if (bytesReturned > 0)
                        {
                            resultValues.Add(dummy.CpuInfo0);
                        }

                        if (bytesReturned > 4)
                        {
                            resultValues.Add(dummy.CpuInfo1);
                        }

                        if (bytesReturned > 8)
                        {
                            resultValues.Add(dummy.CpuInfo2);
                        }

                        if (bytesReturned > 12)
                        {
                            resultValues.Add(dummy.CpuInfo3);
                        }

                        return resultValues;
                    }
                }
                catch (Exception e)
                {
                    Log.LogError(e + "Exception occurred query ReadCpuInfoRetrieve from driver");
                    // Every failure, including the DriverAccessException thrown above, reaches the
                    // caller wrapped in a new DriverAccessException.
                    throw new DriverAccessException("Fatal exception occurred querying ReadCpuInfoRetrieve from drvier", e);
                }
            }
        }

        /// <summary>
        /// Read from the CPUID instruction with threads bound to particular cores
        /// </summary>
        /// <param name="affinity">Flag to specify the cores to schedule threads to</param>
        /// <param name="infoType">Expected index to populate for EAX input to CPUID</param>
        /// <param name="infoParam">Expected index to populate for ECX input to CPUID</param>
        /// <returns>Results instance with the various cpu info calls</returns>
        public CpuPerCoreIdResults ReadPerCoreCpuInfo(ulong affinity, int infoType, int infoParam)
        {
            lock (this)
            {
                try
                {
                    using (Privilege.ElevatePrivileges(new[] { "SeSystemEnvironmentPrivilege" }))
                    {
                        uint dwIoControlCode = DriverHelpers.CreateCode(CpuInfoPerCoreIoctl);
                        uint bytesReturned = 0;
                        byte[] lpInBuffer = StructSerializer.RawSerialize(new CpuPerCoreIdRead { Affinity = affinity, InfoType = infoType, InfoParam = infoParam });

                        // OutBuffer size is... uint64 + (uint * 4 * 64) = 8 + 1024 = 1032
                        byte[] lpOutBuffer = new byte[1032];

                        if (this.biosDriver.DeviceIoControl(dwIoControlCode, lpInBuffer, (uint)lpInBuffer.Length, ref lpOutBuffer, (uint)lpOutBuffer.Length, ref bytesReturned, IntPtr.Zero) != 0)
                        {
                            Log.LogError("Read Per Core CPU Id query to driver failed");
                            throw new DriverAccessException("Per Core CPU Id Query Failed");
                        }

                        // The buffer is parsed in full whatever bytesReturned says, so slots the
                        // driver did not fill stay zero.
                        return ConvertPerCoreCpuInfoOutput(lpOutBuffer);
                    }
                }
                catch (Exception e)
                {
                    Log.LogError(e + "Exception occurred reading per core CPU info");
                    throw new DriverAccessException("Per Core CPU Info Query Failure", e);
                }
            }
        }

        /// <summary>
        /// Read raw msr
        /// </summary>
        /// <param name="address">address of the msr</param>
        /// <returns>the value read</returns>
        public ulong ReadRawMsr(ulong address)
        {
            lock (this)
            {
                try
                {
                    using (Privilege.ElevatePrivileges(new[] { "SeSystemEnvironmentPrivilege" }))
                    {
                        uint dwIoControlCode = DriverHelpers.CreateCode(MsrService.MsrReadIoctl);
                        // The address is cut to 32 bits; higher bits of the ulong are dropped.
                        byte[] lpInBuffer = StructSerializer.RawSerialize(new MsrRead { MsrByteRead = 0, RegisterId = (uint)address });
                        uint inBufferSize = (uint)lpInBuffer.Length;
                        byte[] lpOutBuffer = StructSerializer.RawSerialize(new MsrReadOutput());
                        uint outBufferSize = (uint)lpOutBuffer.Length;
                        uint bytesReturned = 0;
                        IntPtr overlapped = IntPtr.Zero;

                        if (this.biosDriver.DeviceIoControl(dwIoControlCode, lpInBuffer, inBufferSize, ref lpOutBuffer, outBufferSize, ref bytesReturned, overlapped) != 0)
                        {
                            Log.LogError("Read MSR query to driver failed for address: " + address);
                            throw new DriverAccessException("MSR Query Failed");
                        }

                        MsrReadOutput output = StructSerializer.RawDeserialize<MsrReadOutput>(lpOutBuffer, 0);

                        // The raw 64-bit register value is returned without any masking.
                        return output.MsrByteResult;
                    }
                }
                catch (Exception e)
                {
                    Log.LogError(e + "Exception occurred reading raw msr: " + address);
                    throw new DriverAccessException("MSR Query Failure", e);
                }
            }
        }

        /// <summary>
        /// Writes the value to the msr at the desired address
        /// </summary>
        /// <param name="address">Address of the msr to write to</param>
        /// <param name="value">value To Write</param>
        /// <returns>NTStatus of the operation</returns>
        public uint WriteRawMsr(ulong address, ulong value)
        {
            lock (this)
            {
                try
                {
                    using (Privilege.ElevatePrivileges(new[] { "SeSystemEnvironmentPrivilege" }))
                    {
                        uint dwIoControlCode = DriverHelpers.CreateCode(MsrService.MsrWriteIoctl);
                        // As in ReadRawMsr, only the low 32 bits of the address are sent.
                        byte[] lpInBuffer = StructSerializer.RawSerialize(new MsrWrite { RegisterId = (uint)address, MsrByteWrite = value });
                        // A 4-byte zero buffer receives the status word that the driver returns.
                        byte[] lpOutBuffer = StructSerializer.RawSerialize(0u);
                        uint bytesReturned = 0;

                        if (this.biosDriver.DeviceIoControl(dwIoControlCode, lpInBuffer, (uint)lpInBuffer.Length, ref lpOutBuffer, (uint)lpOutBuffer.Length, ref bytesReturned, IntPtr.Zero) != 0)
                        {
                            Log.LogError("Write MSR query to driver failed for address: " + address + " and value: " + value);
                            throw new DriverAccessException("MSR Query Failed");
                        }

                        // The method returns the status from the output buffer; a nonzero
                        // DeviceIoControl result never reaches here because it throws first.
                        return StructSerializer.RawDeserialize<uint>(lpOutBuffer, 0);
                    }
                }
                catch (Exception e)
                {
                    Log.LogError(e + "Exception occurred writing raw msr: " + address + " with value: " + value);
                    throw new DriverAccessException("MSR Query Failure", e);
                }
            }
        }

        /// <summary>
        /// Reads the msr values across all the seleced cores
        /// </summary>
        /// <param name="input">The selection mask for the cores and the msr address to read from</param>
        /// <returns>An array of strucs populated with the individual msr values from each core</returns>
        public MsrMultiCoreReadOutput ReadRawMultiCoreMsr(byte[] input)
        {
            lock (this)
            {
                try
                {
                    // Unlike the other driver calls, this one does not elevate privileges.
                    uint dwIoControlCode = DriverHelpers.CreateCode(MsrService.MsrMultiCoreReadIoctl);
                    uint bytesReturned = 0;
                    // 2072 bytes = 24 header bytes + 4 cores * 64 values * 8 bytes, which matches
                    // the layout ConvertMultiCoreOutput expects.
                    byte[] lpOutBuffer = new byte[2072];
                    // The caller builds the whole input buffer; its layout is passed to the driver
                    // unchanged.
                    if (input != null)
                    {
                        if (this.biosDriver.DeviceIoControl(dwIoControlCode, input, (uint)input.Length, ref lpOutBuffer, (uint)lpOutBuffer.Length, ref bytesReturned, IntPtr.Zero) != 0)
                        {
                            Log.LogError("Read Multi Core MSR query to driver failed");
                            throw new DriverAccessException("Multi Core MSR Query Failed");
                        }

                        return ConvertMultiCoreOutput(lpOutBuffer);
                    }

                    // A null input returns a default structure whose MsrData is null, with no
                    // driver call.
                    return default(MsrMultiCoreReadOutput);
                }
                catch (Exception e)
                {
                    Log.LogError(e + "Exception occurred reading multi core msrs");
                    throw new DriverAccessException("Multi Core MSR Query Failure", e);
                }
            }
        }

        /// <summary>
        /// Writes an msr across cores with the applied masks
        /// </summary>
        /// <param name="address">The address of the msr to write to</param>
        /// <param name="affinity">Which cpus to apply the writes to</param>
        /// <param name="andMask">And msr value with this mask</param>
        /// <param name="dataOrMask">Write msr with this</param>
        /// <returns>NTStatus of the operation</returns>
        public uint WriteRawMultiCoreMsr(uint address, ulong affinity, ulong andMask, ulong dataOrMask)
        {
            lock (this)
            {
                try
                {
                    string[] requiredPrivileges = new[] { "SeSystemEnvironmentPrivilege" };
                    Log.LogInformation("About to elevate privileges prior to Multi Core MSR Write");
                    using (Privilege.ElevatePrivileges(requiredPrivileges))
                    {
                        uint dwIoControlCode = DriverHelpers.CreateCode(MsrService.MsrMultiCoreWriteIoctl);
                        // The andMask and dataOrMask are passed to the driver as given; this class
                        // does not combine them.
                        byte[] lpInBuffer = StructSerializer.RawSerialize(new MsrMultiCoreWrite { Address = address, Affinity = affinity, AndMask = andMask, OrMask = dataOrMask });
                        byte[] lpOutBuffer = StructSerializer.RawSerialize(0u);
                        uint bytesReturned = 0;

                        if (this.biosDriver.DeviceIoControl(dwIoControlCode, lpInBuffer, (uint)lpInBuffer.Length, ref lpOutBuffer, (uint)lpOutBuffer.Length, ref bytesReturned, IntPtr.Zero) != 0)
                        {
                            Log.LogError("Write Multi Core MSR query to driver failed for address: " + address.ToString("X"));
                            throw new DriverAccessException("MSR Multi Core Query Failed");
                        }

                        return StructSerializer.RawDeserialize<uint>(lpOutBuffer, 0);
                    }
                }
                catch (Exception e)
                {
                    Log.LogError(e + "Exception occurred writing to multiple cores for raw msr: " + address);
                    throw new DriverAccessException("MSR Multi Core Query Failure", e);
                }
            }
        }

        /// <summary>
        /// Convert the array of bytes into structured results
        /// </summary>
        /// <param name="data">raw result byte buffer</param>
        /// <returns>structured result</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Assertion covers this.")]
        private static MsrMultiCoreReadOutput ConvertMultiCoreOutput(byte[] data)
        {
            Contract.Assert(data != null, "Provided data array must not be null");

            MsrMultiCoreReadOutput result = default(MsrMultiCoreReadOutput);
            int length = data.Length;
            // The counts are fixed and do not depend on the affinity the driver reports: 4 cores
            // of 64 values each.
            int cpuCount = 4;
            int msrCount = 64;

            // Header: milliseconds at offset 0, cycles at offset 8 and affinity at offset 16, each
            // an 8-byte little-endian value.
            result.MsSinceLastReboot = BitConverter.ToUInt64(data, 0);
            result.CyclesSinceLastReboot = BitConverter.ToUInt64(data, 8);
            result.Affinity = BitConverter.ToUInt64(data, 16);
            result.MsrData = new ulong[cpuCount][];
            for (int cpuId = 0; cpuId < cpuCount; cpuId++)
            {
                result.MsrData[cpuId] = new ulong[msrCount];
                for (int msrId = 0; msrId < msrCount; msrId++)
                {
                    // Offset = 24 + cpu * 512 + msr * 8; for example cpu 1, msr 2 gives 24 + 512 +
                    // 16 = 552. The last value starts at 2064 and ends at byte 2072.
                    int currentIndex = (msrId * 8) + 24 + ((8 * msrCount) * cpuId);
                    // Only the start of each value is checked; BitConverter itself throws if the 8
                    // bytes run past the end.
                    Contract.Assert(currentIndex < length, "Current offset must be within the data's boundaries");
                    result.MsrData[cpuId][msrId] = BitConverter.ToUInt64(data, currentIndex);
                }
            }

            return result;
        }

        /// <summary>
        /// Convert the array of bytes into structured results
        /// </summary>
        /// <param name="data">raw result byte buffer</param>
        /// <returns>structured result</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Assertion covers this.")]
        private static CpuPerCoreIdResults ConvertPerCoreCpuInfoOutput(byte[] data)
        {
            Contract.Assert(data != null, "Provided data array must not be null");

            CpuPerCoreIdResults result = default(CpuPerCoreIdResults);
            int length = data.Length;
            // There is one slot for each of the 64 affinity bits, whether or not that core was
            // selected.
            int cpuCount = 64;

            result.Affinity = BitConverter.ToUInt64(data, 0);
            result.CpuInfo = new CpuPerCoreInfo[cpuCount];
            int currentIndex = sizeof(ulong);

            for (int i = 0; i < cpuCount; i++)
            {
                // Each core needs 16 bytes; the last one ends at 8 + 64 * 16 = 1032, the buffer
                // size used by ReadPerCoreCpuInfo.
                Contract.Assert(currentIndex + 16 <= length, "Current offset must be within the data's boundaries");

                // The values are read as signed 32-bit integers, so results with the top bit set
                // come out negative.
                result.CpuInfo[i].CpuInfo0 = BitConverter.ToInt32(data, currentIndex);
                currentIndex += sizeof(uint);
                result.CpuInfo[i].CpuInfo1 = BitConverter.ToInt32(data, currentIndex);
                currentIndex += sizeof(uint);
                result.CpuInfo[i].CpuInfo2 = BitConverter.ToInt32(data, currentIndex);
                currentIndex += sizeof(uint);
                result.CpuInfo[i].CpuInfo3 = BitConverter.ToInt32(data, currentIndex);
                currentIndex += sizeof(uint);
            }

            return result;
        }
    }
}
