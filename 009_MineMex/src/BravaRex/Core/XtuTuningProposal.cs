using System;

namespace BravaRex.Core
{
    /// <summary>
    /// A requested value for one tuning control, matched to that control by Id.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Structs are currently not compared")]
    public struct XtuTuningProposal
    {
        public UInt32 Id { get; set; }
        /// <summary>
        /// Decimal keeps fractional settings exact, so values like 0.005 do not pick up binary
        /// rounding.
        /// </summary>
        public decimal Value { get; set; }
    }
}
