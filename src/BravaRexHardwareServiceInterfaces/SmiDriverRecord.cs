using System.Diagnostics.CodeAnalysis;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Defines a structure that captures information about calls into the SMI driver.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Not compared")]
    public struct SmiDriverRecord
    {
        /// <summary>
        /// Gets or sets the values returned from the driver.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "No")]
        public byte[] OutputData { get; set; }

        /// <summary>
        /// Gets or sets the values written to the driver.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "No")]
        public byte[] InputData { get; set; }

        /// <summary>
        /// Gets or sets the control code.
        /// </summary>
        public int ControlCode { get; set; }

        /// <summary>
        /// Gets or sets the return code from the driver.
        /// </summary>
        public long ReturnValue { get; set; }

        /// <summary>
        /// Gets or sets the error code.
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// Gets or sets the SMI port value.
        /// </summary>
        public byte SmiPortValue { get; set; }
    }
}
