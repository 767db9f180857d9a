namespace BravaRex.XtuApplication.EvritraUtility
{
    /// <summary>
    ///     Encapsulates access to the Evritra processor control interface
    /// </summary>
    public interface IEvritraControl
    {
        /// <summary>
        ///     Gets a value indicating whether or not the hardware specific code supports
        ///     the utility
        /// </summary>
        bool ControlSupported { get; }

        /// <summary>
        ///     Gets the maximum allowed profile level supported
        /// </summary>
        int MaximumAllowedProfile { get; }

        /// <summary>
        ///     Gets the lighting color
        /// </summary>
        /// <returns>Current lighting color</returns>
        uint GetLightingColor();

        /// <summary>
        ///     Sets the lighting color as an RGB value with the 4th byte ignored
        /// </summary>
        /// <param name="color">RGB color value - 4th byte ignored</param>
        void SetLightingColor(uint color);
    }
}
