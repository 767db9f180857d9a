/*
 * Holds one monitor reading: id, current value, display name, units, format string and allowed
 * range. Only code in the same assembly can set its values.
 */
using MineMex.Monitoring;
using BravaRex.Common;

namespace MineMex.Monitoring
{
    public class ClientMonitor
    {
        public uint Id { get; internal set; }
        public decimal Value { get; internal set; }
        public string Name { get; internal set; }
        public string Units { get; internal set; }
        public string FormatString { get; internal set; }
        public decimal Minimum { get; internal set; }
        public decimal Maximum { get; internal set; }
    }
}
