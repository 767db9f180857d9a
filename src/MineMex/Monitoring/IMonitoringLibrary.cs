using System.Collections.Generic;

namespace MineMex.Monitoring
{
    /// <summary>
    /// Sensor monitoring: the monitors the service offers, with their metadata, and their values.
    /// </summary>
    public interface IMonitoringLibrary
    {
        bool Initialize();
        List<ClientMonitor> GetAvailableMonitors();
        void Start();
        void Stop();
        bool IsRunning();
        decimal GetValue(uint monitorId);
        List<ClientMonitor> GetValues();
    }
}
