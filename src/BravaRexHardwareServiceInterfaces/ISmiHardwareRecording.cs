using System.Collections.Generic;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Defines an interface used to retrieve a recording of low level smi calls done on the BIOS.
    /// </summary>
    public interface ISmiHardwareRecording
    {
        /// <summary>
        /// Gets the list of hardware methods called on the service.
        /// </summary>
        IList<SmiMethodCallRecord> SmiHardwareRecord { get; }
    }
}
