namespace BravaRex.Common
{
    /// <summary>
    /// The timings and voltages of one XMP memory profile.
    /// </summary>
    public enum XmpControls
    {
        Frequency,
        Vdd,
        Vpp,
        Vddq,
        Vddsa,
        CL,
        Trcd,
        Trp,
        Tras,
        Trc,
        Trfc,
        Trfc2,
        Trfc4,
        TrfcSame,
        Tfaw,
        Twr,
        TCmd,
        Trtp,
        Trrd,
        TrrdL,
        TrdrdL,
        TwrwrL,
        TwrwrScL,
        TwrrdL,
        TwrrdS,
    }
}
