using BravaRex.Core;
using MineMex.Common;
using MineMex.XtuMetadata;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace MineMex.Monitoring
{
    /// <summary>
    /// Singleton monitoring library over the service's IXtuMonitoring endpoint; monitors carry the
    /// names, units and formats of the embedded monitor metadata. Start and Stop are counted by the
    /// service per client process.
    /// </summary>
    public sealed class MonitoringLibrary : IMonitoringLibrary
    {
        private static readonly object InstanceLocker = new object();
        private static MonitoringLibrary instance;

        private readonly int processId = Process.GetCurrentProcess().Id;
        private IXtuMonitoring monitoring;
        private List<ClientMonitor> monitors;

        private MonitoringLibrary()
        {
        }

        /// <summary>
        /// Gets the singleton instance; it connects on Initialize.
        /// </summary>
        public static MonitoringLibrary Instance
        {
            get
            {
                lock (InstanceLocker)
                {
                    return instance ?? (instance = new MonitoringLibrary());
                }
            }
        }

        private IXtuMonitoring Connection
        {
            get
            {
                if (this.monitoring == null && !this.Initialize())
                {
                    throw new InvalidOperationException("Monitoring library is not connected to the XTU service");
                }

                return this.monitoring;
            }
        }

        /// <summary>
        /// Connects, reads the monitor list with its metadata and starts monitoring for this
        /// process.
        /// </summary>
        public bool Initialize()
        {
            if (this.monitoring != null)
            {
                return true;
            }

            var connection = ConnectionHelper.ConnectToServiceEndpoint<IXtuMonitoring>("Monitoring Library", "net.pipe://localhost/ExtremeTuningUtility/Monitoring", x => x.Connect(this.processId));
            if (connection == null)
            {
                Log.LogError("Failed to initialize IMonitoringLibrary - connection to XTU server failed");
                return false;
            }

            var metadata = new MonitorMetadataManager();
            metadata.Initialize();
            this.monitors = connection.GetMonitorIds().Select(m => ToClientMonitor(m, metadata)).ToList();
            this.monitoring = connection;
            this.Start();
            Log.LogImportant("Monitoring Library initialized successfully");
            return true;
        }

        public List<ClientMonitor> GetAvailableMonitors()
        {
            var unused = this.Connection;
            return this.monitors;
        }

        public void Start()
        {
            this.Connection.Start(this.processId);
        }

        public void Stop()
        {
            this.Connection.Stop(this.processId);
        }

        public bool IsRunning()
        {
            return this.Connection.IsRunning();
        }

        /// <summary>
        /// Reads one monitor; a monitor that is not ready reads as 0.
        /// </summary>
        public decimal GetValue(uint monitorId)
        {
            return this.Connection.MonitorIsReady(monitorId) ? this.monitoring.GetValue(monitorId) : 0m;
        }

        /// <summary>
        /// Reads every monitor into its ClientMonitor and returns them.
        /// </summary>
        public List<ClientMonitor> GetValues()
        {
            foreach (ClientMonitor monitor in this.GetAvailableMonitors())
            {
                monitor.Value = this.GetValue(monitor.Id);
            }

            return this.monitors;
        }

        private static ClientMonitor ToClientMonitor(XtuMonitorData data, MonitorMetadataManager metadata)
        {
            var monitor = new ClientMonitor { Id = data.Id, Minimum = data.Minimum, Maximum = data.Maximum };
            if (metadata.TryGetMonitor(data.Id, out MonitorMetadata entry))
            {
                monitor.Name = entry.Name;
                monitor.Units = entry.Units;
                monitor.FormatString = entry.FormatString;
            }

            return monitor;
        }
    }
}
