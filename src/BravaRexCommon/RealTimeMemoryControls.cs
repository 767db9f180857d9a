namespace BravaRex.Common
{
    /// <summary>
    /// The memory timings that can be set at run time for each SAGV point; the names match the
    /// knob ids in the knob metadata.
    /// </summary>
    public enum RealTimeMemoryControls
    {
        Tcl,
        Trcd,
        Trp,
        Tras,
        Trfc,
        Twr,
        Trrd,
        Tfaw,
    }
}
