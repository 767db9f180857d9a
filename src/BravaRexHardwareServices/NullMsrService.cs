namespace BravaRex.HardwareServices
{
    using System.Collections.Generic;

    /// <summary>
    /// Service to read and write MSRs
    /// </summary>
    /// <remarks>Use this class to hook up to a simulator</remarks>
    public class NullMsrService : IMsrService
    {
        /// <summary>
        /// Initializes a new instance of the NullMsrService class.
        /// </summary>
        public NullMsrService()
        {
        }
        
        public string Version
        {
            get
            {
                // This fixed string always looks like a valid version, unlike the empty string the
                // real service returns on failure.
                return "0.0.0.0";
            }
        }

        /// <summary>
        /// Read a raw msr
        /// </summary>
        /// <param name="address">address of the msr</param>
        /// <returns>the value read</returns>
        public ulong ReadRawMsr(ulong address)
        {
            return 0;
        }

        /// <summary>
        /// Read cpu infor msr
        /// </summary>
        /// <param name="cpuInfoType">flag to identify the type of cpu details to read</param>
        /// <returns>the value read</returns>
        public List<uint> ReadCpuInfo(uint cpuInfoType)
        {
            // A single 0 value, matching the one-value shape the real service returns after a
            // short success.
            return new List<uint> { 0 };
        }

        /// <summary>
        /// Read cpu infor msr retrieve
        /// </summary>
        /// <param name="cpuFunctionInfoType">expected index to populate for EAX input to CPUID</param>
        /// <param name="cpuSubfunctionInfoType">expected index to populate for ECX input to CPUID</param>
        /// <returns>the value read</returns>
        public List<uint> ReadCpuInfoRetrieve(uint cpuFunctionInfoType, uint cpuSubfunctionInfoType)
        {
            return new List<uint> { 0 };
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
            // Because this is a default structure, CpuInfo is null, so callers must not index it.
            return default(CpuPerCoreIdResults);
        }

        /// <summary>
        /// Writes the value to the msr at the desired address
        /// </summary>
        /// <param name="address">Address of the msr to write to</param>
        /// <param name="value">value To Write</param>
        /// <returns>NTStatus of the operation</returns>
        public uint WriteRawMsr(ulong address, ulong value)
        {
            // 0 reports success, the same code the real service returns.
            return 0;
        }

        /// <summary>
        /// Reads the msr values across all the seleced cores
        /// </summary>
        /// <param name="input">The selection mask for the cores and the msr address to read from</param>
        /// <returns>An array of strucs populated with the individual msr values from each core</returns>
        public MsrMultiCoreReadOutput ReadRawMultiCoreMsr(byte[] input)
        {
            // MsrData is null in this default structure.
            return default(MsrMultiCoreReadOutput);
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
            return 0;
        }
    }
}
