namespace BravaRex.Common
{
    /// <summary>
    /// Constants the tuning application uses for the hardware.
    /// </summary>
    public static class XtuHardwareConstants
    {
        /// <summary>The delay, in milliseconds, that activation waits between tuning writes.</summary>
        public const int XtuTuningDelay = 50;

        /// <summary>The value of the energy-efficiency control that disables it.</summary>
        public const uint EnergyEfficiencyDisable = 0;

        /// <summary>The value of the RSR control that disables it.</summary>
        public const decimal RsrDisable = 0;
    }
}
