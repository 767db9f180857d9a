namespace BravaRex.Common
{
    /// <summary>
    /// CPUID leaves that the service reads.
    /// </summary>
    public enum CpuInfoFunctionId : uint
    {
        /// <summary>The highest extended leaf the processor supports.</summary>
        ExtendedFunctionMaximum = 0x80000000,

        /// <summary>The first part of the processor brand string.</summary>
        ProcessorBrandString_Part1 = 0x80000002,

        /// <summary>The second part of the processor brand string.</summary>
        ProcessorBrandString_Part2 = 0x80000003,

        /// <summary>The third part of the processor brand string.</summary>
        ProcessorBrandString_Part3 = 0x80000004,
    }
}
