/*
 * Kinds of stress test: CPU tests for each instruction set, or a memory test; None is the default.
 */
namespace MineMex.StressTesting
{
    public enum StressTestType
    {
        None,
        CpuTest,
        CpuTestAVX,
        CpuTestAVX2,
        CpuTestAVX512,
        MemoryTest,
    }
}
