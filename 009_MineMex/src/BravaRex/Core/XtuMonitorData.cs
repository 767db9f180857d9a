using System;

namespace BravaRex.Core
{
    /// <summary>
    /// Observed range of one monitored item, keyed by Id.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Structs are currently not compared")]
    public struct XtuMonitorData
    {
        public UInt32 Id { get; set; }
        public decimal Minimum { get; set; }
        public decimal Maximum { get; set; }
    }
}
