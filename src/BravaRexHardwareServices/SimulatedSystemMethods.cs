using BravaRex.Common;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Stands in for the system restart when the simulator is used: the request is logged and
    /// recorded, and nothing restarts.
    /// </summary>
    public class SimulatedSystemMethods : ISystemMethods
    {
        /// <summary>
        /// Gets the number of restarts requested.
        /// </summary>
        public int RebootRequests { get; private set; }

        public void Reboot()
        {
            this.RebootRequests++;
            Log.LogImportant("Simulated system reboot requested; nothing is restarted");
        }
    }
}
