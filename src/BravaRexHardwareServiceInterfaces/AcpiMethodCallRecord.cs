using System;
using System.Diagnostics.CodeAnalysis;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Defines a record of a single ACPI low level call into the BIOS.
    /// </summary>
    public class AcpiMethodCallRecord
    {
        /// <summary>
        /// Gets or sets the type of method that was called.
        /// </summary>
        public AcpiMethodCallType MethodCall { get; set; }

        /// <summary>
        /// Gets or sets the implementation type for the call.
        /// </summary>
        public uint ImplementationType { get; set; }

        /// <summary>
        /// Gets or sets the profile type for the call.
        /// </summary>
        public uint ProfileType { get; set; }

        /// <summary>
        /// Gets or sets the writing value for the call.
        /// </summary>
        public uint WriteValue { get; set; }

        /// <summary>
        /// Gets or sets the exception thrown during the call, if any.
        /// </summary>
        public Exception ExceptionThrown { get; set; }

        /// <summary>
        /// Gets or sets the value returned.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Don't care if it is modifiable")]
        public byte[] ReturnValue { get; set; }

        /// <summary>
        /// Gets or sets the time the call completed.
        /// </summary>
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Gets or sets the status of the call.
        /// </summary>
        public long StatusCode { get; set; }

        /// <summary>
        /// Gets or sets the error code, if the BIOS returned any.
        /// </summary>
        public uint ErrorCode { get; set; }
    }
}
