namespace BravaRex.HardwareServices.SystemSimulator
{
    /// <summary>
    /// One [CPUINFO] row: register Index (0 to 3, EAX to EDX) of the CPUID leaf CpuInfoType.
    /// </summary>
    public class CpuInfoInput
    {
        /// <summary>
        /// Gets or sets the CPUID leaf.
        /// </summary>
        public uint CpuInfoType { get; set; }

        /// <summary>
        /// Gets or sets the register index.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets the register value text.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Gets the register value.
        /// </summary>
        public uint ActualValue
        {
            get { return (uint)TableReader.ParseNumber(this.Value); }
        }
    }
}
