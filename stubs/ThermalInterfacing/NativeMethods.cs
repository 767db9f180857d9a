// Stand-in for the host's native fan-speed-control library, which this machine does not have:
// it reports no sensors and no fan controllers, so FscThermalHardwareService runs with none.
namespace BravaRex.HardwareServices.ThermalInterfacing
{
    /// <summary>
    /// The calls FscThermalHardwareService makes into the fan-speed-control library. This
    /// stand-in finds no devices: counts are 0 and per-device calls fail.
    /// </summary>
    public class NativeMethods
    {
        public bool BeginConfiguration() { return false; }

        public bool EndConfiguration(int commit) { return false; }

        public bool SetDutyAuto(byte controllerIndex) { return false; }

        public bool SetDutyManual(byte controllerIndex, decimal dutyCycle) { return false; }

        public bool BeginMonitoring() { return true; }

        public bool EndMonitoring() { return true; }

        public bool GetControllerCount(out byte count)
        {
            count = 0;
            return true;
        }

        public bool GetControllerAttributes(byte controllerIndex, out int deviceType)
        {
            deviceType = 0;
            return false;
        }

        public bool GetDutyCycle(byte controllerIndex, out bool automatic, out decimal dutyCycle)
        {
            automatic = true;
            dutyCycle = 0;
            return false;
        }

        public bool GetSensorCount(int sensorType, out byte count)
        {
            count = 0;
            return true;
        }

        public bool GetSensorAttributes(int sensorType, byte sensorIndex, out int minimumExtended, out bool maximumExtended)
        {
            minimumExtended = 0;
            maximumExtended = false;
            return false;
        }

        public bool GetSensorThresholds(int sensorType, byte sensorIndex, out decimal minimum, out decimal maximum)
        {
            minimum = 0;
            maximum = 0;
            return false;
        }

        public bool GetSensorState(int sensorType, byte sensorIndex, out int status, out decimal value)
        {
            status = 0;
            value = 0;
            return false;
        }
    }
}
