// Stand-in for the constants of the host's native fan-speed-control library (see NativeMethods).
namespace BravaRex.HardwareServices.ThermalInterfacing
{
    /// <summary>
    /// Maps the library's sensors to monitor ids. The stand-in library has no sensors, so no
    /// sensor maps to an id.
    /// </summary>
    public static class FscConstants
    {
        public static bool TryMapMonitorId(int sensorType, int sensorSubtype, out uint monitorId)
        {
            monitorId = 0;
            return false;
        }
    }
}
