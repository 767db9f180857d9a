namespace BravaRex.Core.Server
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The monitoring contract over the monitoring system: monitoring runs while at least one
    /// client process has started it and not stopped it.
    /// </summary>
    public partial class CoreServices : IXtuMonitoring
    {
        private readonly HashSet<int> monitoringClients = new HashSet<int>();

        /// <summary>
        /// Gets the monitors with their ranges.
        /// </summary>
        /// <returns>The monitors.</returns>
        public List<XtuMonitorData> GetMonitorIds()
        {
            return this.monitoring.AvailableControls.Select(m => new XtuMonitorData { Id = m.MonitorId, Minimum = m.Minimum, Maximum = m.Maximum }).ToList();
        }

        /// <summary>
        /// Gets a monitor's latest value.
        /// </summary>
        /// <param name="id">The monitor id.</param>
        /// <returns>The value; 0 before the first reading.</returns>
        public decimal GetValue(uint id)
        {
            decimal value;
            return this.monitoring.CurrentValues.TryGetValue(id, out value) ? value : 0;
        }

        /// <summary>
        /// Tells whether a monitor has a reading.
        /// </summary>
        /// <param name="id">The monitor id.</param>
        /// <returns>True when it has one.</returns>
        public bool MonitorIsReady(uint id)
        {
            return this.monitoring.CurrentValues.ContainsKey(id);
        }

        /// <summary>
        /// Connects a client process.
        /// </summary>
        /// <param name="processId">The client's process id.</param>
        /// <returns>Always true.</returns>
        bool IXtuMonitoring.Connect(int processId)
        {
            return true;
        }

        /// <summary>
        /// Lets a client check the connection.
        /// </summary>
        public void Ping()
        {
        }

        /// <summary>
        /// Starts monitoring for a client process.
        /// </summary>
        /// <param name="processId">The client's process id.</param>
        public void Start(int processId)
        {
            lock (this.monitoringClients)
            {
                if (this.monitoringClients.Add(processId) && this.monitoringClients.Count == 1)
                {
                    this.monitoring.Start();
                }
            }
        }

        /// <summary>
        /// Stops monitoring for a client process; it stops when no client process wants it.
        /// </summary>
        /// <param name="processId">The client's process id.</param>
        public void Stop(int processId)
        {
            lock (this.monitoringClients)
            {
                if (this.monitoringClients.Remove(processId) && this.monitoringClients.Count == 0)
                {
                    this.monitoring.Stop();
                }
            }
        }

        /// <summary>
        /// Tells whether monitoring runs.
        /// </summary>
        /// <returns>True when it runs.</returns>
        public bool IsRunning()
        {
            return this.monitoring.IsRunning;
        }

        /// <summary>
        /// Ends a client's use of the contract; the monitoring system itself lives on.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
