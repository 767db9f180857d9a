using System;
using System.Runtime.InteropServices;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// The CPUID request and reply, which share one buffer: the leaf and sub-leaf go in, and
    /// EAX to EDX come back over them.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct CpuIdReadRetrieve
    {
        /// <summary>The CPUID leaf.</summary>
        [FieldOffset(0)]
        public uint FunctionInfoType;

        /// <summary>The CPUID sub-leaf.</summary>
        [FieldOffset(4)]
        public uint SubfunctionInfoType;

        /// <summary>EAX.</summary>
        [FieldOffset(0)]
        public uint CpuInfo0;

        /// <summary>EBX.</summary>
        [FieldOffset(4)]
        public uint CpuInfo1;

        /// <summary>ECX.</summary>
        [FieldOffset(8)]
        public uint CpuInfo2;

        /// <summary>EDX.</summary>
        [FieldOffset(12)]
        public uint CpuInfo3;
    }

    /// <summary>
    /// The MSR read request.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MsrRead
    {
        /// <summary>The register address.</summary>
        public uint RegisterId;

        /// <summary>Unused input data, sent as 0.</summary>
        public ulong MsrByteRead;
    }

    /// <summary>
    /// The MSR read reply.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MsrReadOutput
    {
        /// <summary>The register value.</summary>
        public ulong MsrByteResult;
    }

    /// <summary>
    /// The MSR write request.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MsrWrite
    {
        /// <summary>The register address.</summary>
        public uint RegisterId;

        /// <summary>The value written.</summary>
        public ulong MsrByteWrite;
    }

    /// <summary>
    /// The multi-core MSR write request: value = (value &amp; ~AndMask) | OrMask on each core in Affinity.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MsrMultiCoreWrite
    {
        /// <summary>The register address.</summary>
        public uint Address;

        /// <summary>The cores written.</summary>
        public ulong Affinity;

        /// <summary>The bits cleared.</summary>
        public ulong AndMask;

        /// <summary>The bits set.</summary>
        public ulong OrMask;
    }

    /// <summary>
    /// The per-core CPUID request.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CpuPerCoreIdRead
    {
        /// <summary>The cores read.</summary>
        public ulong Affinity;

        /// <summary>The CPUID leaf.</summary>
        public int InfoType;

        /// <summary>The CPUID sub-leaf.</summary>
        public int InfoParam;
    }

    /// <summary>
    /// The MCH BAR read request.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MchbarOffsetRead
    {
        /// <summary>The offset read.</summary>
        public MchBarOffset Offset;

        /// <summary>The length in bits.</summary>
        public uint ReadLength;
    }

    /// <summary>
    /// The MCH BAR write request.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MchbarOffsetWrite
    {
        /// <summary>The offset written.</summary>
        public MchBarOffset Offset;

        /// <summary>The width in bytes.</summary>
        public uint WriteLength;

        /// <summary>The value written.</summary>
        public uint WriteData;
    }

    /// <summary>
    /// The PCI configuration write request.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PciWrite
    {
        /// <summary>The bus, device, function and offset.</summary>
        public PciAddress Address;

        /// <summary>The value written.</summary>
        public ulong WriteValue;
    }

    /// <summary>
    /// The watchdog start request.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct IccWdtReloadAndStartStruct
    {
        /// <summary>The lock key.</summary>
        public ulong Key;

        /// <summary>The countdown in seconds.</summary>
        public uint CountdownVal;
    }

    /// <summary>
    /// The watchdog capabilities reply (seconds).
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct IccWdtCapabilitiesStruct
    {
        /// <summary>The shortest timeout.</summary>
        public uint MinimumTimeoutPeriod;

        /// <summary>The longest timeout.</summary>
        public uint MaximumTimeoutPeriod;

        /// <summary>The timeout step.</summary>
        public uint TimeoutResolution;
    }

    /// <summary>
    /// The watchdog status reply: 0 in WDTTimerState means running, 0 in WDTTimerStatus means it fired.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct IccWdtStatusStruct
    {
        /// <summary>The timer state.</summary>
        public uint WDTTimerState;

        /// <summary>The timer status.</summary>
        public uint WDTTimerStatus;

        /// <summary>The countdown in seconds.</summary>
        public uint WDTCountdownPeriod;
    }
}
