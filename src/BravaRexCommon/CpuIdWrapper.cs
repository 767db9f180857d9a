namespace BravaRex.Common
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Decodes the feature flags and instruction sets of CPUID leaf 1.
    /// </summary>
    public static class CpuIdWrapper
    {
        /// <summary>
        /// The instruction sets a processor reports.
        /// </summary>
        [Flags]
        public enum ProcessorInstructionSets
        {
            /// <summary>No instruction set.</summary>
            None = 0,

            /// <summary>MMX.</summary>
            MMX = 1 << 0,

            /// <summary>SSE.</summary>
            SSE = 1 << 1,

            /// <summary>SSE2.</summary>
            SSE2 = 1 << 2,

            /// <summary>SSE3.</summary>
            SSE3 = 1 << 3,

            /// <summary>Supplemental SSE3.</summary>
            SSSE3 = 1 << 4,

            /// <summary>SSE4.1.</summary>
            SSE41 = 1 << 5,

            /// <summary>SSE4.2.</summary>
            SSE42 = 1 << 6,

            /// <summary>AES.</summary>
            AES = 1 << 7,

            /// <summary>AVX.</summary>
            AVX = 1 << 8,
        }

        /// <summary>
        /// The feature flags of CPUID leaf 1 in ECX, at their bit positions.
        /// </summary>
        [Flags]
        public enum EcxProcessorFeatureFlags : uint
        {
            /// <summary>SSE3.</summary>
            SSE3 = 1u << 0,

            /// <summary>MONITOR and MWAIT.</summary>
            MONITOR = 1u << 3,

            /// <summary>Virtual machine extensions.</summary>
            VMX = 1u << 5,

            /// <summary>Safer mode extensions.</summary>
            SMX = 1u << 6,

            /// <summary>Enhanced SpeedStep.</summary>
            EST = 1u << 7,

            /// <summary>Thermal monitor 2.</summary>
            TM2 = 1u << 8,

            /// <summary>Supplemental SSE3.</summary>
            SSSE3 = 1u << 9,

            /// <summary>Fused multiply-add.</summary>
            FMA = 1u << 12,

            /// <summary>CMPXCHG16B.</summary>
            CX16 = 1u << 13,

            /// <summary>SSE4.1.</summary>
            SSE41 = 1u << 19,

            /// <summary>SSE4.2.</summary>
            SSE42 = 1u << 20,

            /// <summary>POPCNT.</summary>
            POPCNT = 1u << 23,

            /// <summary>AES instructions.</summary>
            AES = 1u << 25,

            /// <summary>AVX.</summary>
            AVX = 1u << 28,
        }

        /// <summary>
        /// The feature flags of CPUID leaf 1 in EDX, at their bit positions.
        /// </summary>
        [Flags]
        public enum EdxProcessorFeatureFlags : uint
        {
            /// <summary>Floating point unit.</summary>
            FPU = 1u << 0,

            /// <summary>Virtual 8086 mode extensions.</summary>
            VME = 1u << 1,

            /// <summary>Page size extension.</summary>
            PSE = 1u << 3,

            /// <summary>Time stamp counter.</summary>
            TSC = 1u << 4,

            /// <summary>Model-specific registers.</summary>
            MSR = 1u << 5,

            /// <summary>Physical address extension.</summary>
            PAE = 1u << 6,

            /// <summary>CMPXCHG8B.</summary>
            CX8 = 1u << 8,

            /// <summary>On-chip APIC.</summary>
            APIC = 1u << 9,

            /// <summary>Conditional move.</summary>
            CMOV = 1u << 15,

            /// <summary>36-bit page size extension.</summary>
            PSE36 = 1u << 17,

            /// <summary>MMX.</summary>
            MMX = 1u << 23,

            /// <summary>FXSAVE and FXRSTOR.</summary>
            FXSR = 1u << 24,

            /// <summary>SSE.</summary>
            SSE = 1u << 25,

            /// <summary>SSE2.</summary>
            SSE2 = 1u << 26,

            /// <summary>Hyper-threading.</summary>
            HTT = 1u << 28,

            /// <summary>Thermal monitor.</summary>
            TM = 1u << 29,
        }

        /// <summary>
        /// Decodes the registers of CPUID leaf 1, given as EAX, EBX, ECX, EDX.
        /// </summary>
        /// <param name="cpuInfo">The four registers of leaf 1.</param>
        /// <param name="instructionSets">The instruction sets the flags report.</param>
        /// <param name="ecxFlags">The known ECX flags that are set.</param>
        /// <param name="edxFlags">The known EDX flags that are set.</param>
        /// <param name="extendedFamily">The extended family field of EAX.</param>
        public static void SetProcessorFeatureFlags(List<uint> cpuInfo, out ProcessorInstructionSets instructionSets, out EcxProcessorFeatureFlags ecxFlags, out EdxProcessorFeatureFlags edxFlags, out byte extendedFamily)
        {
            extendedFamily = (byte)((cpuInfo[0] >> 20) & 0xFF);
            ecxFlags = (EcxProcessorFeatureFlags)cpuInfo[2] & AllEcx;
            edxFlags = (EdxProcessorFeatureFlags)cpuInfo[3] & AllEdx;

            instructionSets = ProcessorInstructionSets.None;
            Add(ref instructionSets, edxFlags.HasFlag(EdxProcessorFeatureFlags.MMX), ProcessorInstructionSets.MMX);
            Add(ref instructionSets, edxFlags.HasFlag(EdxProcessorFeatureFlags.SSE), ProcessorInstructionSets.SSE);
            Add(ref instructionSets, edxFlags.HasFlag(EdxProcessorFeatureFlags.SSE2), ProcessorInstructionSets.SSE2);
            Add(ref instructionSets, ecxFlags.HasFlag(EcxProcessorFeatureFlags.SSE3), ProcessorInstructionSets.SSE3);
            Add(ref instructionSets, ecxFlags.HasFlag(EcxProcessorFeatureFlags.SSSE3), ProcessorInstructionSets.SSSE3);
            Add(ref instructionSets, ecxFlags.HasFlag(EcxProcessorFeatureFlags.SSE41), ProcessorInstructionSets.SSE41);
            Add(ref instructionSets, ecxFlags.HasFlag(EcxProcessorFeatureFlags.SSE42), ProcessorInstructionSets.SSE42);
            Add(ref instructionSets, ecxFlags.HasFlag(EcxProcessorFeatureFlags.AES), ProcessorInstructionSets.AES);
            Add(ref instructionSets, ecxFlags.HasFlag(EcxProcessorFeatureFlags.AVX), ProcessorInstructionSets.AVX);
        }

        private static EcxProcessorFeatureFlags AllEcx
        {
            get { return Combine<EcxProcessorFeatureFlags>(); }
        }

        private static EdxProcessorFeatureFlags AllEdx
        {
            get { return Combine<EdxProcessorFeatureFlags>(); }
        }

        private static T Combine<T>()
        {
            uint all = 0;
            foreach (object value in Enum.GetValues(typeof(T)))
            {
                all |= Convert.ToUInt32(value);
            }

            return (T)Enum.ToObject(typeof(T), all);
        }

        private static void Add(ref ProcessorInstructionSets sets, bool present, ProcessorInstructionSets set)
        {
            if (present)
            {
                sets |= set;
            }
        }
    }
}
