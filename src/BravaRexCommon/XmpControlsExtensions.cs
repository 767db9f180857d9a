namespace BravaRex.Common
{
    /// <summary>
    /// What the XMP controls are.
    /// </summary>
    public static class XmpControlsExtensions
    {
        /// <summary>
        /// Tells whether the control is a voltage.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <returns>True for Vdd, Vpp, Vddq and Vddsa.</returns>
        public static bool IsVoltage(this XmpControls control)
        {
            return control == XmpControls.Vdd || control == XmpControls.Vpp || control == XmpControls.Vddq || control == XmpControls.Vddsa;
        }
    }
}
