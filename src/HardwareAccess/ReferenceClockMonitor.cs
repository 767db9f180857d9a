namespace BravaRex.HardwareAccess
{
    using System.Collections.Generic;
    using System.Linq;

    using BravaRex.Common;
    using BravaRex.HardwareAccessInterfaces;
    using BravaRex.HardwareServices;

    /// <summary>
    /// The reference clock monitor (15): the base clock's frequency in MHz, read from the ICC
    /// clocks, with the range of the frequencies the clock supports. The core frequency monitor
    /// multiplies the core ratio by it.
    /// </summary>
    public class ReferenceClockMonitor : IHardwareMonitorAccess
    {
        /// <summary>
        /// The reference clock monitor.
        /// </summary>
        private const uint ReferenceClockMonitorId = 15;

        /// <summary>
        /// Hertz in a megahertz.
        /// </summary>
        private const decimal HertzPerMegahertz = 1000000m;

        /// <summary>
        /// The ICC service.
        /// </summary>
        private readonly IIccHardwareService iccService;

        /// <summary>
        /// The monitors: none when the system has no base clock.
        /// </summary>
        private readonly List<HardwareMonitorData> monitors = new List<HardwareMonitorData>();

        /// <summary>
        /// The base clock.
        /// </summary>
        private readonly uint clockId;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReferenceClockMonitor"/> class.
        /// </summary>
        /// <param name="iccService">The ICC service.</param>
        public ReferenceClockMonitor(IIccHardwareService iccService)
        {
            Contract.Assert(iccService != null, "iccService must not be null");
            this.iccService = iccService;

            try
            {
                List<uint> clocks = iccService.GetClockId(IccClockUsage.BCLK).ToList();
                if (clocks.Count > 0)
                {
                    this.clockId = clocks[0];
                    List<ulong> frequencies = iccService.GetClockFrequencies(this.clockId).DefaultIfEmpty(iccService.ReadRuntimeClockSetting(this.clockId)).ToList();
                    this.monitors.Add(new HardwareMonitorData
                    {
                        MonitorId = ReferenceClockMonitorId,
                        Minimum = frequencies.Min() / HertzPerMegahertz,
                        Maximum = frequencies.Max() / HertzPerMegahertz,
                    });
                }
            }
            catch (System.Exception e)
            {
                Log.LogError(e, "The base clock could not be read");
            }
        }

        public bool MonitorsReady { get; private set; }

        public IEnumerable<HardwareMonitorData> AvailableMonitors
        {
            get { return this.monitors; }
        }

        public decimal GetMonitorCurrentValue(uint monitorId)
        {
            Contract.Assert(monitorId == ReferenceClockMonitorId && this.monitors.Count > 0, "Unknown monitor " + monitorId);
            return this.iccService.ReadRuntimeClockSetting(this.clockId) / HertzPerMegahertz;
        }

        public void StartMonitors()
        {
            this.MonitorsReady = true;
        }

        public void StopMonitors()
        {
            this.MonitorsReady = false;
        }
    }
}
