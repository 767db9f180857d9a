/*
 * Contract for hardware monitors: list the available monitors, start and stop them, report
 * readiness, and read a monitor's current value by id.
 */
namespace BravaRex.HardwareAccessInterfaces
{
    using System.Collections.Generic;

    using BravaRex.Common;

    public interface IHardwareMonitorAccess
    {
        bool MonitorsReady { get; }

        IEnumerable<HardwareMonitorData> AvailableMonitors { get; }

        decimal GetMonitorCurrentValue(uint monitorId);

        void StartMonitors();

        void StopMonitors();
    }
}
