using System.Diagnostics.CodeAnalysis;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Defines the constants used with the ACPI structures to provide/retrieve information
    /// about the OC controls.
    /// </summary>
    public static class AcpiHwConstants
    {
        /// <summary>
        /// Value which indicates that the control can take a list of discrete values, a.k.a. a frequency list.
        /// </summary>
        public const ushort DiscreteValuesFlag = 0xFFFF;

        /// <summary>
        /// Value which indicates that DVMT (Discrete Video Memory comfiguration) is is not supported (Only on applicable IOH platforms).
        /// </summary>
        public const uint DiscreteNotSupportedError = 0x01;

        /// <summary>
        /// Value which indicates that XMP is not supported.
        /// </summary>
        public const uint XmpNotSupportedError = 2;

        /// <summary>
        /// Value which indicates that the profile type specified by the caller was invalid (i.e. trying to fill in profile 2 with XMP data).
        /// </summary>
        public const uint InvalidProfileTypeError = 0x01;
    }
}
