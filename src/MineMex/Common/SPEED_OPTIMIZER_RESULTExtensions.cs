namespace MineMex.Common
{
    /// <summary>
    /// Extension functions to retrieve some useful information from these service enumerations
    /// </summary>
    public static class SPEED_OPTIMIZER_RESULTExtensions
    {
        /// <summary>
        /// Returns true if this status is represented by either status containing ALREADY_OPTIMIZED
        /// </summary>
        /// <param name="value">ISO Engine returned status</param>
        /// <returns>true of this status represents an active ISO status</returns>
        public static bool IndicatesISOIsOn(this Constants.SPEED_OPTIMIZER_RESULT value)
        {
            // Only the two ALREADY_OPTIMIZED results count as on. ISO_SUCCESS alone does not.
            return value == Constants.SPEED_OPTIMIZER_RESULT.ISO_ALREADY_OPTIMIZED || value == Constants.SPEED_OPTIMIZER_RESULT.ISO_ALREADY_OPTIMIZED_EXTREME;
        }

        /// <summary>
        /// Indicates this status is a successful finish
        /// </summary>
        /// <param name="value">ISO Engine returned status</param>
        /// <returns>true, if the ISO operation completed normally</returns>
        public static bool IndicatesISOAppliedSuccessfully(this Constants.SPEED_OPTIMIZER_RESULT value)
        {
            // Success covers a fresh apply and also finding ISO already active.
            return value == Constants.SPEED_OPTIMIZER_RESULT.ISO_SUCCESS || value.IndicatesISOIsOn();
        }

        /// <summary>
        /// Returns true if this status is represented an unsuccessful operation that was detected.
        /// </summary>
        /// <param name="value">ISO Engine returned status</param>
        /// <returns>true if the status represents an operation was known to be unsuccessful.</returns>
        public static bool IndicatesISOFailedCleanly(this Constants.SPEED_OPTIMIZER_RESULT value)
        {
            // NOT_OPTIMIZED, ALREADY_OFF and FAILED_UVP are not in this set, so they count neither
            // as success nor as a clean failure.
            return value == Constants.SPEED_OPTIMIZER_RESULT.ISO_NOT_SUPPORTED ||
                   value == Constants.SPEED_OPTIMIZER_RESULT.ISO_FAILED ||
                   value == Constants.SPEED_OPTIMIZER_RESULT.ISO_OPTIMIZED_PROCESSOR ||
                   value == Constants.SPEED_OPTIMIZER_RESULT.ISO_TURBO_NON_TUNABLE;
        }
    }
}
