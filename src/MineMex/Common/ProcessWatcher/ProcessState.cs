/*
 * Carries one process's id, parent id, name and processor-time percentage.
 */
namespace MineMex.Common.ProcessWatcher
{
    class ProcessState
    {
        public uint Id { get; set; }
        public uint ParentPid { get; set; }
        public string Name { get; set; }
        public uint PercentProcessorTime { get; set; }
    }
}
