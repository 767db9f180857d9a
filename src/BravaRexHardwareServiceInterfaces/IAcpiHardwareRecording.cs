using System.Collections.Generic;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Defines an interface used to retrieve a recording of low level Acpi calls.
    /// </summary>
    public interface IAcpiHardwareRecording
    {
        /// <summary>
        /// Gets the list of hardware methods called on the service.
        /// </summary>
        IList<AcpiMethodCallRecord> AcpiHardwareRecord { get; }
    }
}
