using System.Diagnostics.CodeAnalysis;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Defines the types of SMI low level calls supported by the ACPI BIOS.
    /// </summary>
    public enum SmiMethodCallType
    {
        /// <summary>
        /// ReadValues.
        /// </summary>
        ReadValues,

        /// <summary>
        /// WriteValues.
        /// </summary>
        WriteValues
    }
}
