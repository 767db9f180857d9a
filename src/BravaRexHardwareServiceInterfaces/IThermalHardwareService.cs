using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Defines an interface used by thermal to monitor sensors and configure fan controllers.
    /// </summary>
    public interface IThermalHardwareService
    {
        /// <summary>
        /// Gets the list of sensor data available from the system.
        /// </summary>
        IEnumerable<ISensorHardwareData> SensorData { get; }

        /// <summary>
        /// Gets the list of fan controller data available from the system.
        /// </summary>
        IEnumerable<IControllerHardwareData> FanControllerData { get; }

        /// <summary>
        /// Read a sensor value from the system.
        /// </summary>
        /// <param name="monitorId">The id of the sensor to read.</param>
        /// <returns>The current sensor reading.</returns>
        decimal ReadSensorData(uint monitorId);

        /// <summary>
        /// Starts reading sensor values from the system.
        /// </summary>
        void StartMonitoring();

        /// <summary>
        /// Stops reading sensor values from the system.
        /// </summary>
        void StopMonitoring();

        /// <summary>
        /// Sets the duty cycle value for a controller, and whether or not the controller should be under manual
        /// control or under automatic control.
        /// </summary>
        /// <param name="controllerId">The id of the fan controller to write to.</param>
        /// <param name="automatic">True to set automatic, false to set manual.</param>
        /// <param name="dutyCycle">A value between 0 and 100, representing the duty cycle value to use with manual control.</param>
        /// <returns>A value indicating if the call succeeded or not.</returns>
        bool WriteControllerDutyCycle(uint controllerId, bool automatic, decimal dutyCycle);
    }
}
