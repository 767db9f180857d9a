namespace BravaRex.HardwareAccessInterfaces
{
    using System.Collections.Generic;

    using BravaRex.Common;
    using BravaRex.HardwareServices;    

    /// <summary>
    /// Result of one write request from a hardware access device.
    /// </summary>
    public enum WriteResult
    {
        /// <summary>
        /// This is used to signal to the HardwareAccessLayer that it should look at the
        /// mappings to determine which device should be queried to take care of the write
        /// If this is returned from a hardware access device then a poorly written mapping
        /// will result in an infinite loop
        /// </summary>
        DontCare,

        /// <summary>
        /// The write was handled by this device.
        /// </summary>
        Success,

        /// <summary>
        /// The write was handled and changed the device; the same value as Success.
        /// </summary>
        OperationCompletedWithDeviceChange = Success,

        Failure,

        /// <summary>
        /// The write failed; the same value as Failure.
        /// </summary>
        Failed = Failure,

        /// <summary>
        /// The write was handled and left the device as it was.
        /// </summary>
        OperationCompletedNoDeviceChange,
    }

    /// <summary>
    /// Reads and writes processor registers, either by named field or by raw address.
    /// </summary>
    public interface IMsrAccess
    {
        /// <summary>
        /// Reading by field applies that field's mask and shift, so the result holds only the
        /// field's bits.
        /// </summary>
        ulong ReadMsr(MsrFieldId fieldId);

        /// <summary>
        /// Read bits from a given MSR with the provided offset and length
        /// </summary>
        /// <param name="address">
        /// 32 bit MSR address in the low MSRs of an AMD processor. This method
        /// is here for reverse compatibility for old AMD service calls
        /// </param>
        /// <param name="offset">
        /// The bit position from the left to start reading
        /// </param>
        /// <param name="numBits">
        /// The number of bits to include in the read
        /// </param>
        ulong ReadMsr(ulong address, byte offset, byte numBits);

        /// <summary>
        /// Returns the whole register with no field masking.
        /// </summary>
        ulong ReadMsr(ulong address);

        /// <summary>
        /// The returned uint is a status code, not the written value.
        /// </summary>
        uint WriteMsr(MsrFieldId fieldId, ulong value);

        MsrMultiCoreReadOutput ReadMultiCoreMsr(MsrMultiCoreRead input);

        /// <summary>
        /// Only the bits allowed by andMask and dataOrMask change, and only on the cores set in the
        /// affinity mask.
        /// </summary>
        uint WriteMultiCoreMsr(MsrFieldId fieldId, ulong affinity, ulong andMask, ulong dataOrMask);

        List<uint> ReadCpuInfo(uint infoType);

        /// <summary>
        /// Takes both a function and a subfunction, for queries that need the second index.
        /// </summary>
        List<uint> ReadCpuInfoRetrieve(uint cpuFunctionInfoType, uint cpuSubfunctionInfoType);

        CpuPerCoreIdResults ReadPerCoreCpuInfo(ulong affinity, int infoType, int infoParam);

        /// <summary>
        /// Returns a MsrFieldInfo that is not tied to any specific processor and instead
        /// holds only the definition of the masking and shifting to placce the data into
        /// the same position as the hardware setting
        /// </summary>
        /// <param name="id">
        /// The field to get the definition for
        /// </param>
        MsrFieldInfo GetFieldInfo(MsrFieldId id);

        string ReadRawInfo();

        ProcessorFamily GetProcessorFamily();

        ProcessorModel GetProcessorModel();

        ulong GetProcessorPlatformId();

        uint GetProcessorStepping();

        /// <summary>
        /// Check this before field reads or writes on an unfamiliar platform.
        /// </summary>
        bool IsMsrValidForThisPlatform(MsrFieldId fieldId);
    }
}
