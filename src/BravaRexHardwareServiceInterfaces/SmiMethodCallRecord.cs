using System;
using System.Diagnostics.CodeAnalysis;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Defines a record of a single SMI low level call into the BIOS.
    /// </summary>
    public class SmiMethodCallRecord
    {
        /// <summary>
        /// Gets or sets the type of method that was called.
        /// </summary>
        public SmiMethodCallType MethodCall { get; set; }

        /// <summary>
        /// Gets or sets the exception thrown during the call, if any.
        /// </summary>
        public Exception ExceptionThrown { get; set; }

        /// <summary>
        /// Gets or sets the value returned.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Don't care if it is modifiable")]
        public byte[] DataValue { get; set; }

        /// <summary>
        /// Gets or sets the BIOS return code.
        /// </summary>
        public uint ReturnCode { get; set; }

        /// <summary>
        /// Gets or sets the time the call completed.
        /// </summary>
        public DateTime TimeStamp { get; set; }
    }
}
