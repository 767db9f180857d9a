namespace BravaRex.Common
{
    /// <summary>
    /// Builds the I/O control codes sent to the kernel drivers.
    /// </summary>
    public static class DriverHelpers
    {
        /// <summary>
        /// The device type of drivers that have no predefined type.
        /// </summary>
        public const uint FILE_DEVICE_UNKNOWN = 0x22;

        /// <summary>
        /// Packs device type, function, method and access into a control code, as the Windows
        /// CTL_CODE macro does.
        /// </summary>
        /// <param name="deviceType">The device type.</param>
        /// <param name="function">The function number.</param>
        /// <param name="method">The buffering method.</param>
        /// <param name="access">The required access.</param>
        /// <returns>The control code.</returns>
        public static uint CTL_CODE(uint deviceType, uint function, uint method, uint access)
        {
            return (deviceType << 16) | (access << 14) | (function << 2) | method;
        }

        /// <summary>
        /// Builds a buffered, any-access control code for a function of an unknown-type device.
        /// </summary>
        /// <param name="function">The function number.</param>
        /// <returns>The control code.</returns>
        public static uint CreateCode(uint function)
        {
            return CTL_CODE(FILE_DEVICE_UNKNOWN, function, 0, 0);
        }
    }
}
