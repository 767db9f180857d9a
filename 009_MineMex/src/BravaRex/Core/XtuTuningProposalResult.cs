using System;

namespace BravaRex.Core
{
    /// <summary>
    /// The outcome for one proposed control, carrying the resulting value and whether it needs a
    /// reboot.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Structs are currently not compared")]
    public struct XtuTuningProposalResult
    {
        public UInt32 Id { get; set; }
        public decimal Value { get; set; }
        public bool Enabled { get; set; }
        public bool RebootRequired { get; set; }
    }
}
