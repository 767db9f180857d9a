/*
 * Describes a tunable ICC clock: its control and clock ids, current and boot values as both
 * decimal and raw ulong, and the frequencies it supports.
 */
namespace BravaRex.HardwareAccess
{
    using System.Collections.Generic;

    public class IccClock
    {
        public uint ControlId { get; set; }

        public uint IccClockId { get; set; }

        public decimal CurrentValue { get; set; }

        public ulong CurrentClockValue { get; set; }

        public decimal BootValue { get; set; }

        public ulong BootClockValue { get; set; }

        public IEnumerable<IccClockFrequencyMapping> SupportedFrequencies { get; set; }
    }

    /// <summary>
    /// Each supported frequency pairs a displayed value with a value to write and a list of
    /// matching values.
    /// </summary>
    public class IccClockFrequencyMapping
    {
        public decimal DisplayFrequency { get; set; }

        public decimal WriteFrequency { get; set; }

        public IEnumerable<decimal> MatchFrequencies { get; set; }
    }
}
