/*
 * Contract for diagnostic monitor access: PerformRead returns monitor details, alongside a
 * MonitorDetails property and a sampling period.
 */
namespace BravaRex.HardwareAccess
{
    using System.Collections.Generic;
    using System;
    using BravaRex.Common;

    public interface IHardwareMonitorDebug
    {
        IEnumerable<HardwareMonitorDetail> PerformRead();

        IEnumerable<HardwareMonitorDetail> MonitorDetails { get; }

        TimeSpan SamplingPeriod { get; }
    }
}
