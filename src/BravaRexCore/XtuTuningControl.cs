/*
 * Extends the partial XtuTuningControl struct with a settable flag that marks a favored core.
 */
namespace BravaRex.Core
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Structs are currently not compared")]
    public partial struct XtuTuningControl
    {
        public bool IsFavoredCore { get; set; }
    }
}
