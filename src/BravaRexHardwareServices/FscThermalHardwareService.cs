/*
 * Enumerates fan controllers and thermal sensors through NativeMethods once, when the container
 * calls Initialize, and then serves reads and duty-cycle writes against those cached lists.
 * Initialize fills sensorData first and controllerData second. If either step throws, supported
 * turns off. After that, WriteControllerDutyCycle returns false, ReadSensorData throws
 * NotSupportedException and the monitoring calls do nothing. A controller or sensor whose native
 * query returns false is only logged and skipped, so the lists can be shorter than the native
 * counts. Callers look entries up by the IDs built during enumeration, not by native index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BravaRex.Common;
using BravaRex.HardwareServices.ThermalInterfacing;
using Unity;

namespace BravaRex.HardwareServices
{
    public class FscThermalHardwareService : IThermalHardwareService
    {
        /// <summary>
        /// Gates every public operation; it turns true only when both enumerations finish without
        /// throwing, and stays false on an instance whose Initialize never ran.
        /// </summary>
        private bool supported = false;

        /// <summary>
        /// Filled by InitializeMonitoring with at most one entry per MonitorId; ReadSensorData
        /// searches it linearly.
        /// </summary>
        private readonly List<SensorHardwareData> sensorData = new List<SensorHardwareData>();
        /// <summary>
        /// Filled by InitializeFanControllers, one entry per controller index that answered both
        /// native queries.
        /// </summary>
        private readonly List<ControllerHardwareData> controllerData = new List<ControllerHardwareData>();

        private readonly NativeMethods nativeMethods = new NativeMethods();

        /// <summary>
        /// Each enumeration projects the live list, so callers see entries added later rather than
        /// a snapshot.
        /// </summary>
        public IEnumerable<ISensorHardwareData> SensorData { get { return sensorData.Select(v => (ISensorHardwareData)v); } }
        public IEnumerable<IControllerHardwareData> FanControllerData { get { return controllerData.Select(v => (IControllerHardwareData)v); } }

        /// <summary>
        /// Unity runs this method after construction when the service is resolved through the
        /// container.
        /// </summary>
        [InjectionMethod]
        public void Initialize()
        {
            Log.LogImportant("Initializing FscThermalHardwareService");

            try
            {
                // Monitoring is enumerated before controllers, so if controller enumeration
                // throws, the sensors already found are also dropped by the Clear below.
                InitializeMonitoring();
                InitializeFanControllers();
                supported = true;
            }
            catch (Exception e)
            {
                Log.LogError(e + "Caught exception during FCS Thermal Hardware service initialization - disabling support");
                sensorData.Clear();
                supported = false;
            }

            Log.LogImportant("FscThermalHardwareService Initialized");
        }

        /// <summary>
        /// Returns false instead of throwing on every failure: unsupported service, unknown
        /// controllerId, or any native step failing or throwing. When automatic is true, dutyCycle
        /// is not passed to the native layer. The entry's cached Automatic and ManualDutyCycle are
        /// not updated, so FanControllerData keeps the values read during enumeration.
        /// </summary>
        public bool WriteControllerDutyCycle(uint controllerId, bool automatic, decimal dutyCycle)
        {
            // Guard Statement
            if (!supported) { return false; }

            // Looks the controller up by the ID built in InitializeFanControllers; the native
            // calls below take its ControllerIndex, not the ID.
            var info = controllerData.FirstOrDefault(v => v.FanControllerId == controllerId);

            if (info == null)
            {
                Log.LogError("Could not locate a fan controller of ID {0}", ControlIdHelper.ControlIdToString(controllerId));
                return false;
            }

            try
            {
                Log.LogInformation("FSC Thermal Hardware Service -> Write Fan Controller Duty Cycle - Controller Id: {0}, Auto: {1}, Duty Cycle: {2}",
                    ControlIdHelper.ControlIdToString(controllerId), automatic, dutyCycle);
                // Opens a configuration session. Every later exit that does not succeed calls
                // EndConfiguration(0), and success requires EndConfiguration(1) to return true.
                var retVal = nativeMethods.BeginConfiguration();
                if (!retVal)
                {
                    Log.LogError("Could not start fan control configuration");
                    return false;
                }

                if (automatic)
                {
                    retVal = nativeMethods.SetDutyAuto(info.ControllerIndex);
                }
                else
                {
                    retVal = nativeMethods.SetDutyManual(info.ControllerIndex, dutyCycle);
                }

                if (!retVal)
                {
                    Log.LogError("Could not write duty information to fan controller");
                    nativeMethods.EndConfiguration(0);
                    return false;
                }

                // If this commit reports failure, EndConfiguration(0) is still issued next to
                // close the session.
                retVal = nativeMethods.EndConfiguration(1);
                if (!retVal)
                {
                    Log.LogError("Could not apply configuration changes.");
                    nativeMethods.EndConfiguration(0);
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                Log.LogError(e + "FSC thermal hardware service failed to perform fan controller configuration.");
                try
                {
                    nativeMethods.EndConfiguration(0);
                }
                catch { } // Ignore failure to abort at this point
                return false;
            }
        }

        /// <summary>
        /// Unlike the write path, this throws: NotSupportedException when unsupported,
        /// InvalidOperationException for an unknown monitorId, and it rethrows any native exception
        /// after logging it. The value comes from GetSensorState called with the sensor type and
        /// index recorded during enumeration.
        /// </summary>
        public decimal ReadSensorData(uint monitorId)
        {
            // Guard Clause
            if (!supported)
            {
                throw new NotSupportedException();
            }

            var monitor = sensorData.FirstOrDefault(v => v.MonitorId == monitorId);

            if (monitor == null)
            {
                Log.LogError("Attempt to read monitor ID {0} failed - not defined for the FSC thermal hardware service.", ControlIdHelper.ControlIdToString(monitorId));
                throw new InvalidOperationException(string.Format("Monitor ID {0} not defined", ControlIdHelper.ControlIdToString(monitorId)));
            }

            try
            {
                decimal value = 0;
                int status = 0;
                nativeMethods.GetSensorState(monitor.Type, monitor.Index, out status, out value);
                return value;
            }
            catch (Exception e)
            {
                Log.LogError(e + "FSC thermal hardware service failed to read sensor data: exception encountered.");
                throw;
            }
        }

        /// <summary>
        /// Failures, whether returned or thrown, are only logged, so callers cannot tell whether
        /// monitoring started.
        /// </summary>
        public void StartMonitoring()
        {
            // Guard Block
            if (!supported) { return; }

            try
            {
                Log.LogImportant("FSC Thermal Hardware Service -> Monitoring Start");
                if (!nativeMethods.BeginMonitoring())
                {
                    Log.LogWarning("FSC Thermal Hardware Service returned failure during BeginMonitoring call");
                }
            }
            catch (Exception e)
            {
                Log.LogError(e + "FSC thermal hardware service failed to start monitoring: exception encountered.");
            }
        }

        /// <summary>
        /// Mirrors StartMonitoring: a false return or an exception is only logged.
        /// </summary>
        public void StopMonitoring()
        {
            // Guard Block
            if (!supported) { return; }

            try
            {
                Log.LogImportant("FSC Thermal Hardware Service -> Monitoring Stop");
                if (!nativeMethods.EndMonitoring())
                {
                    Log.LogWarning("FSC Thermal Hardware Service returned failure during EndMonitoring call");
                }
            }
            catch (Exception e)
            {
                Log.LogError(e + "FSC thermal hardware service failed to stop monitoring: exception encountered.");
            }
        }

        /// <summary>
        /// Native controller indexes run from 0 to count - 1, with count a byte. Failing to read
        /// the count leaves controllerData empty without throwing, so Initialize still marks the
        /// service supported.
        /// </summary>
        private void InitializeFanControllers()
        {
            // Get the number of devices
            Log.LogInformation("Enumerating FSC Fan Controllers");
            byte count = 0;
            bool retVal = nativeMethods.GetControllerCount(out count);
            if (!retVal)
            {
                Log.LogWarning("- Failed to retrieve fan controller count");
                return;
            }

            int deviceType = 0;

            for (byte i = 0; i < count; i++)
            {
                retVal = nativeMethods.GetControllerAttributes(i, out deviceType);
                if (!retVal)
                {
                    Log.LogWarning("- Failed to retrieve controller attributes for controller index {0}", i);
                    continue;
                }
                
                bool isAuto = false;
                decimal dutyCycle = 0;
                retVal = nativeMethods.GetDutyCycle(i, out isAuto, out dutyCycle);
                if (!retVal)
                {
                    Log.LogWarning("- Failed to retrieve duty cycle information for controller index {0}", i);
                    continue;
                }

                // Map the id
                uint typeMask = (uint)(deviceType << 8);
                // The ID adds a fixed base, the device type shifted into bits 8 and up, and the
                // index in the low byte. For example, deviceType 2 at index 1 gives 0xC0000000 +
                // 0x200 + 1 = 0xC0000201. Two controllers at different indexes always differ in
                // the low byte.
                uint controllerId = 0xC0000000 + typeMask + i;

                // Create the data entry
                ControllerHardwareData info = new ControllerHardwareData()
                {
                    ControllerIndex = i,
                    FanControllerId = controllerId,
                    Automatic = isAuto,
                    ManualDutyCycle = dutyCycle
                };

                Log.LogInformation("+ Adding Controller {0} - Index: {3}, Automatic: {1}, Duty Cycle: {2}",
                                   ControlIdHelper.ControlIdToString(info.FanControllerId), info.Automatic, info.ManualDutyCycle, info.ControllerIndex);
                controllerData.Add(info);
            }
        }

        /// <summary>
        /// For each sensor type from 0 to 2, this queries the count and then, per index, the
        /// attributes and thresholds. A false return at any step skips only that type or that
        /// index. The ID comes from FscConstants.TryMapMonitorId using the type and the first
        /// attribute value, not the index, so sensors of one type can map to the same ID.
        /// </summary>
        private void InitializeMonitoring()
        {
            Log.LogImportant("Enumerating/Initializing FSC Thermal Monitoring");
            // Temperature sensor type == 0
            // Fan sensor type == 1
            // Noise sensor type = 2

            for (int sensorType = 0; sensorType <= 2; sensorType++)
            {
                decimal min = 0;
                decimal max = 0;

                byte count = 0;
                int currentMinEx = 0;
                bool currentMaxEx = false;

                uint monitorId = 0;

                // Get how many sensors are defined within the systeam
                var retVal = nativeMethods.GetSensorCount(sensorType, out count);
                if (!retVal)
                {
                    Log.LogWarning("- Failed to retrieve sensor count for type {0}", sensorType);
                    continue;
                }

                for (byte sensorIndex = 0; sensorIndex < count; sensorIndex++)
                {
                    // Get the sensor attributes
                    retVal = nativeMethods.GetSensorAttributes(sensorType, sensorIndex, out currentMinEx, out currentMaxEx);
                    if (!retVal)
                    {
                        Log.LogWarning("- Failed to retreive sensor attributes for type {0}, index {1}.", sensorType, sensorIndex);
                        continue;
                    }

                    // Get the sensor thresholds
                    retVal = nativeMethods.GetSensorThresholds(sensorType, sensorIndex, out min, out max);
                    if (!retVal)
                    {
                        Log.LogWarning("- Failed to retrieve sensor thresholds for type {0}, index {1}.", sensorType, sensorIndex);
                        continue;
                    }

                    // Map the monitor id
                    if (!FscConstants.TryMapMonitorId(sensorType, currentMinEx, out monitorId))
                    {
                        Log.LogWarning("- Failed to map the sensor type {0}, index {1} to a monitor id", sensorType, sensorIndex);
                        continue;
                    }

                    // Disregard monitoring ids that are already mapped
                    if (sensorData.Any(v => v.MonitorId == monitorId))
                    {
                        // The first sensor to claim an ID is kept and later ones are logged and
                        // dropped, which keeps MonitorId unique for the FirstOrDefault lookup in
                        // ReadSensorData.
                        Log.LogWarning("- Sensor type {0}, index {1}, ID {2} ignored. Duplicate ID found.", sensorType, sensorIndex,
                            MonitorIdHelper.MonitorIdToString(monitorId));
                        continue;
                    }

                    // Nothing returns a max right now
                    if (sensorType == 2)
                    {
                        // Type 2 always gets a Maximum of 6000, replacing what GetSensorThresholds
                        // returned; its Minimum still comes from the native call.
                        max = 6000;
                    }

                    // Write out information 
                    Log.LogInformation("+ Adding sensor type {0}, index {1}. MonitorId: {2}, Min: {3}, Max: {4}.",
                        sensorType, sensorIndex,
                        MonitorIdHelper.MonitorIdToString(monitorId),
                        min, max);

                    // Type and Index are kept so ReadSensorData can pass them back to
                    // GetSensorState.
                    SensorHardwareData data = new SensorHardwareData()
                    {
                        MonitorId = monitorId,
                        Type = sensorType,
                        Index = sensorIndex,
                        Minimum = min,
                        Maximum = max
                    };

                    sensorData.Add(data);
                }

            }
        }
    }

    /// <summary>
    /// Holder filled during enumeration; Minimum and Maximum are reported to callers but not
    /// checked by ReadSensorData.
    /// </summary>
    public class SensorHardwareData : ISensorHardwareData
    {
        public uint MonitorId { get; set; }
        public decimal Minimum { get; set; }
        public decimal Maximum { get; set; }

        public int Type { get; set; }
        public byte Index { get; set; }
    }
}
