namespace BravaRex.HardwareAccess
{
    using System.Collections.Generic;
    using System.Linq;

    using BravaRex.Common;
    using BravaRex.HardwareAccessInterfaces;
    using BravaRex.HardwareServices;

    /// <summary>
    /// The monitors read from model-specific registers: the core frequency (monitor 5, the core
    /// ratio times the reference clock, in MHz) and each physical core's temperature, the
    /// temperature target less the core's digital thermal readout.
    /// </summary>
    public class MsrMonitor : IHardwareMonitorAccess
    {
        /// <summary>
        /// The core frequency monitor.
        /// </summary>
        private const uint CoreFrequencyMonitor = 5;

        /// <summary>
        /// IA32_PERF_STATUS, whose bits 15:8 hold the current ratio.
        /// </summary>
        private const uint PerfStatusAddress = 0x198;

        /// <summary>
        /// IA32_THERM_STATUS, whose bits 22:16 hold the distance below the temperature target.
        /// </summary>
        private const uint ThermStatusAddress = 0x19C;

        /// <summary>
        /// The temperature target register, whose bits 23:16 hold the target in degrees.
        /// </summary>
        private const uint TemperatureTargetAddress = 0x1A2;

        /// <summary>
        /// The core temperature monitors, first core first.
        /// </summary>
        private static readonly uint[] CoreTemperatureMonitors = { 7, 8, 9, 10, 11, 12, 13, 14, 24, 25 };

        /// <summary>
        /// The register access.
        /// </summary>
        private readonly IMsrAccess msrAccess;

        /// <summary>
        /// The processor's facts.
        /// </summary>
        private readonly IPlatformInformation platformInformation;

        /// <summary>
        /// The reference clock monitor, which the core frequency is read against.
        /// </summary>
        private readonly IHardwareMonitorAccess referenceClock;

        /// <summary>
        /// The monitors.
        /// </summary>
        private readonly List<HardwareMonitorData> monitors = new List<HardwareMonitorData>();

        /// <summary>
        /// Initializes a new instance of the <see cref="MsrMonitor"/> class.
        /// </summary>
        /// <param name="msrAccess">The register access.</param>
        /// <param name="platformInformation">The processor's facts, initialized.</param>
        /// <param name="referenceClock">The reference clock monitor: without its monitor there is no core frequency.</param>
        public MsrMonitor(IMsrAccess msrAccess, IPlatformInformation platformInformation, IHardwareMonitorAccess referenceClock)
        {
            Contract.Assert(msrAccess != null, "msrAccess must not be null");
            Contract.Assert(platformInformation != null, "platformInformation must not be null");
            Contract.Assert(referenceClock != null, "referenceClock must not be null");
            this.msrAccess = msrAccess;
            this.platformInformation = platformInformation;
            this.referenceClock = referenceClock;

            HardwareMonitorData clock = referenceClock.AvailableMonitors.FirstOrDefault();
            if (clock != null)
            {
                this.monitors.Add(new HardwareMonitorData { MonitorId = CoreFrequencyMonitor, Minimum = 0, Maximum = byte.MaxValue * clock.Maximum });
            }

            decimal temperatureTarget = this.msrAccess.ReadMsr(TemperatureTargetAddress, 16, 8);
            this.monitors.AddRange(CoreTemperatureMonitors.Take((int)platformInformation.NumPhysicalCpuCores).Select(
                v => new HardwareMonitorData { MonitorId = v, Minimum = 0, Maximum = temperatureTarget }));
        }

        public bool MonitorsReady { get; private set; }

        public IEnumerable<HardwareMonitorData> AvailableMonitors
        {
            get { return this.monitors; }
        }

        public decimal GetMonitorCurrentValue(uint monitorId)
        {
            if (monitorId == CoreFrequencyMonitor)
            {
                uint clockId = this.referenceClock.AvailableMonitors.First().MonitorId;
                return this.msrAccess.ReadMsr(PerfStatusAddress, 8, 8) * this.referenceClock.GetMonitorCurrentValue(clockId);
            }

            int core = System.Array.IndexOf(CoreTemperatureMonitors, monitorId);
            Contract.Assert(core >= 0 && core < this.platformInformation.NumPhysicalCpuCores, "Unknown monitor " + monitorId);

            uint threadsPerCore = System.Math.Max(1, this.platformInformation.NumLogicalCpuCores / this.platformInformation.NumPhysicalCpuCores);
            MsrMultiCoreReadOutput output = this.msrAccess.ReadMultiCoreMsr(new MsrMultiCoreRead
            {
                Affinity = (1UL << (int)this.platformInformation.NumLogicalCpuCores) - 1,
                Msr0 = ThermStatusAddress,
            });
            ulong thermStatus = output.MsrData[0][core * threadsPerCore];
            return this.msrAccess.ReadMsr(TemperatureTargetAddress, 16, 8) - ((thermStatus >> 16) & 0x7F);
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
