using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;

namespace BravaRex.XtuApplication
{
    /// <summary>
    /// This interface defines the API functionality for the XTU monitoring service.
    /// </summary>
    public interface IMonitoring
    {
        /// <summary>
        /// Publishes an event when the monitoring service is restarted
        /// </summary>
        event Action XtuMonitorReset;
        /// <summary>
        /// Gets a list of hardware monitor controls that are implmented on the processor.
        /// </summary>
        /// <value>An enumerating list of the object</value>
        IEnumerable<Common.HardwareMonitorData> AvailableControls { get; }
        /// <summary>
        /// Gets a table of hardware monitor control IDs and values.
        /// </summary>
        /// <value>A table containing all monitor controls and the controls current value.</value>
        Dictionary<uint, decimal> CurrentValues { get; }
        /// <summary>
        /// A flag indicating that the monitoring service is running
        /// </summary>
        /// <returns><c>true</c> if monitoring is running; <c>false</c> otherwise.
        /// </returns>
        bool IsRunning { get; }
        /// <summary>
        /// Starts the hardware monitoring service.
        /// </summary>
        void Start();
        /// <summary>
        /// Stops the monitor service.
        /// </summary>
        void Stop();
    }
}
