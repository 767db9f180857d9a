using System;
using BravaRex.Common;
using BravaRex.Common.Privileges;

namespace BravaRex.HardwareServices
{
	/// <summary>
	/// The implementation of ACPI monitoring service that interacts with the ACPI driver.
	/// </summary>
	public class AcpiMonitoringService : IAcpiMonitoringService
	{
        /// <summary>
        /// Returned when the status is success from the driver.
        /// </summary>
        private const long StatusSuccess = 0;

        /// <summary>
        /// This is the status that is returned when the output buffer is too small.
        /// </summary>
        private const long StatusBufferOverflow = 234;

        /// <summary>
        /// Code used to get the thermal monitoring period 
        /// </summary>        
        private readonly uint ctlCodeGetSamplingPeriod = DriverHelpers.CTL_CODE(
            DriverHelpers.FILE_DEVICE_UNKNOWN, 2048, 0, 0);

        /// <summary>
        /// Code used to retrieve thermal monitoring data.
        /// </summary>
        private readonly uint ctlCodeGetTemperatureData = DriverHelpers.CTL_CODE(
            DriverHelpers.FILE_DEVICE_UNKNOWN, 2050, 0, 0);

        /// <summary>
        /// Code used to retrieve the total number of temperature monitors
        /// </summary>
        private readonly uint ctlCodeGetTempMonitorCount = DriverHelpers.CTL_CODE(DriverHelpers.FILE_DEVICE_UNKNOWN, 2053, 0, 0);

        /// <summary>
        /// The voltage, fan and count control codes all use device type FILE_DEVICE_UNKNOWN with
        /// different function numbers, and each must match the number the driver expects.
        /// </summary>
        private readonly uint ctlCodeGetVoltageData = DriverHelpers.CTL_CODE(
            DriverHelpers.FILE_DEVICE_UNKNOWN, 2051, 0, 0);

        private readonly uint ctlCodeGetVoltMonitorCount = DriverHelpers.CTL_CODE(DriverHelpers.FILE_DEVICE_UNKNOWN, 2052, 0, 0);

        private readonly uint ctlCodeGetFanSpeedData = DriverHelpers.CTL_CODE(DriverHelpers.FILE_DEVICE_UNKNOWN, 2059, 0, 0);

        private readonly uint ctlCodeGetFanMonitorCount = DriverHelpers.CTL_CODE(DriverHelpers.FILE_DEVICE_UNKNOWN, 2060, 0, 0);

        /// <summary>
        /// Initializes a new instance of the AcpiMonitoringService class.
        /// </summary>
        /// <param name="driverWrapper">driver wrapper for device IO control interaction with the ACPI driver</param>
        public AcpiMonitoringService(IDriverWrapper driverWrapper)
        {
            Contract.Assert(driverWrapper != null, "Provided driver wrapper must not be null");

            acpiDriver = driverWrapper;
        }

        /// <summary>
        /// Gets the temperature data raw output buffer for thermal monitors.
        /// </summary>
        /// <returns>output data broken out into UINT32 values, the first 4 bytes of the buffer has the length of valid data in the buffer</returns>
        public byte[] GetTemperatureSensorData()
		{
			// Any failure below, including the DriverAccessException thrown for a bad status, is
			// logged and rewrapped in a new DriverAccessException with the original as the inner
			// exception.
			try
			{
				long status;

                // We need to figure out the size of the output buffer required to hold the thermal monitors.
                // The base structure size + (number of monitors * size of each monitor)
                byte[] outBuffer = new byte[8];

				// SeSystemEnvironmentPrivilege is held only for the two driver calls, and it is
				// released when the using block ends, even on an exception.
				using (Privilege levelToElevate = Privilege.ElevatePrivileges(new string[] { "SeSystemEnvironmentPrivilege" }))
				{
					// The first call fills an 8-byte header: a uint32 at offset 0, then the
					// monitor count at offset 4.
					status = acpiDriver.DeviceIoControl(ctlCodeGetTempMonitorCount, null, ref outBuffer);

					if (status != StatusSuccess)
					{
						Log.LogError("Non success status occurred while retrieving number of temperature monitors: " + status);
						throw new DriverAccessException(string.Format("GetTemperatureSensorData failed with driver status code {0}", status), status);
					}

                    // The number of monitors is stored in the second uint32.
				    int sizeOfBaseStructure = BitConverter.ToInt32(outBuffer, 0);
					// The count is read as signed and cast to uint, so a negative value from the
					// driver becomes a very large count.
					uint numberOfMonitors = (uint)BitConverter.ToInt32(outBuffer, 4);

                    // Make sure the buffer is appropriately sized to handle the maximum number of monitors that could be returned.                    
                    uint requiredBufferSize = 8 + 16 * numberOfMonitors;

                    // Assert that we really did retrieve the correct information                    
				    Contract.Assert(numberOfMonitors >= 0, "Number of monitors should be zero or higher.");                    
                    Contract.Assert(requiredBufferSize >= 16 * numberOfMonitors, "Output buffer size must be large enough to the number of monitors specified.");

                    // The buffer is sized as an 8-byte header plus 16 bytes per monitor; for
                    // example, 3 monitors need 8 + 3 * 16 = 56 bytes.
                    outBuffer = new byte[requiredBufferSize];

					// The data call reuses the ref buffer, so the array returned is the one the
					// driver filled.
					status = acpiDriver.DeviceIoControl(ctlCodeGetTemperatureData, null, ref outBuffer);

					if (status != StatusSuccess)
					{
						Log.LogError("Non success status occurred while retrieving temperature monitors: " + status);
						throw new DriverAccessException(string.Format("GetTemperatureSensorData failed with driver status code {0}", status), status);
					}

                    // Returned to the service class to return to user mode.
                    return outBuffer;
                }      
			}
			catch (Exception e)
			{
				Log.LogError(e + "Exception occurred retrieving temperature monitor data from ACPI driver");
				throw new DriverAccessException("Fatal exception occurred retrieving temperature monitor data from ACPI driver", e);
			}
		}      

        /// <summary>
        /// Gets the voltage data raw output buffer for voltage monitors.
        /// </summary>
        /// <returns>output data broken out into UINT32 values, the first 4 bytes of the buffer has the length of valid data in the buffer</returns>
        public byte[] GetVoltageSensorData()
		{
			try
			{
				long status;

                // We need to figure out the size of the output buffer required to hold the voltage monitors.
                // The base structure size + (number of monitors * size of each monitor)
                byte[] outBuffer = new byte[8];
                
                // Same two-step scheme as the temperature read: query the count, size the buffer,
                // then fetch the data under the elevated privilege.
                using (Privilege.ElevatePrivileges(new string[] { "SeSystemEnvironmentPrivilege" }))
                {
                    status = acpiDriver.DeviceIoControl(ctlCodeGetVoltMonitorCount, null, ref outBuffer);

                    if (status != StatusSuccess)
                    {
                        Log.LogError("Non success status occurred while retrieving number of voltage monitors: " + status);
                        throw new DriverAccessException(string.Format("GetVoltageSensorData failed with driver status code {0}", status), status);
                    }
                  
                    // The number of monitors is stored in the second uint32.
                    int sizeOfBaseStructure = BitConverter.ToInt32(outBuffer, 0);
                    // Offset 4 holds the voltage monitor count; offset 0 is read but not used.
                    uint numberOfMonitors = (uint)BitConverter.ToInt32(outBuffer, 4);
                 
                    // Make sure the buffer is appropriately sized to handle the maximum number of monitors that could be returned.                    
                    uint requiredBufferSize = 8 + 16 * numberOfMonitors;

                    // Assert that we really did retrieve the correct information                    
                    Contract.Assert(numberOfMonitors >= 0, "Number of monitors should be zero or higher.");                    
                    Contract.Assert(requiredBufferSize >= 16 * numberOfMonitors, "Output buffer size must be large enough to the number of monitors specified.");

                    // Each voltage monitor also takes 16 bytes after the 8-byte header.
                    outBuffer = new byte[requiredBufferSize];
                    
                    status = acpiDriver.DeviceIoControl(ctlCodeGetVoltageData, null, ref outBuffer);

                    if (status != StatusSuccess)
                    {
                        Log.LogError("Non success status occurred while retrieving voltage monitors: " + status);
                        throw new DriverAccessException(string.Format("GetVoltageSensorData failed with driver status code {0}", status), status);
                    }                    
                }

                // The return happens after the using block has disposed of the privilege, so the
                // privilege is already released when the caller gets the buffer.
                return outBuffer;
            }
			catch (Exception e)
			{
				Log.LogError(e + "Exception occurred retrieving voltage monitor data from ACPI driver");
				throw new DriverAccessException("Fatal exception occurred retrieving voltage monitor data from ACPI driver", e);
			}
        }        

        /// <summary>
        /// Gets the fan sensor data raw output buffer for fan speed monitors.
        /// </summary>
        /// <returns>output data broken out into UINT32 values, the first 4 bytes of the buffer has the length of valid data in the buffer</returns>
        public byte[] GetFanSensorData()
        {
            try
            {
                long status;

                using (Privilege.ElevatePrivileges(new string[] { "SeSystemEnvironmentPrivilege" }))
                {

                    // A separate count buffer is used here, so the 8-byte header is never mistaken
                    // for the data buffer that is returned.
                    byte[] fanMonitorCountOutBuffer = new byte[8];

                    status = acpiDriver.DeviceIoControl(ctlCodeGetFanMonitorCount, null, ref fanMonitorCountOutBuffer);

                    if (status != StatusSuccess)
                    {
                        Log.LogError("Non success status occurred while retrieving number of fan speed monitors: " + status);
                        throw new DriverAccessException(string.Format("GetFanSensorData failed with driver status code {0}", status), status);
                    }

                    // Parse the valid output length from the structure (unused as yet).
                    int sizeOfBaseStructure = BitConverter.ToInt32(fanMonitorCountOutBuffer, 0);
                    // Parse the number of monitors.
                    uint numberOfMonitors = (uint)BitConverter.ToInt32(fanMonitorCountOutBuffer, 4);

                    // Make sure the buffer is appropriately sized to handle the maximum number of monitors that could be returned.
                    uint requiredBufferSize = 8 + 16 * numberOfMonitors;

                    // Assert that we really did retrieve the correct information                    
                    Contract.Assert(numberOfMonitors >= 0, "Number of monitors should be zero or higher.");
                    Contract.Assert(requiredBufferSize >= 16 * numberOfMonitors, "Output buffer size must be large enough to the number of monitors specified.");

                    // The fan data buffer follows the same layout: an 8-byte header plus 16 bytes
                    // per monitor.
                    byte[] fanMonitorOutBuffer = new byte[requiredBufferSize];

                    status = acpiDriver.DeviceIoControl(ctlCodeGetFanSpeedData, null, ref fanMonitorOutBuffer);

                    if (status != StatusSuccess)
                    {
                        Log.LogError("Non success status occurred while retrieving fan speed monitors: " + status);
                        throw new DriverAccessException(string.Format("GetFanSensorData failed with driver status code {0}", status), status);
                    }

                    // Returned to the service class to return to user mode.
                    return fanMonitorOutBuffer;
                }
            }
            catch (Exception e)
            {
                Log.LogError(e + "Exception occurred retrieving fan speed monitor data from ACPI driver");
                throw new DriverAccessException("Fatal exception occurred retrieving fan speed monitor data from ACPI driver", e);
            }
        }        

        /// <summary>
        /// Gets the thermal monitoring sampling period.
        /// </summary>
        /// <returns>the sampling period in milliseconds</returns>
        public uint GetSamplingPeriod()
        {
            try
            {
                long status;
                // The sampling period is a single 4-byte value, read back as a uint32 from offset
                // 0.
                byte[] outBuffer = new byte[4];                

                using (Privilege.ElevatePrivileges(new string[] { "SeSystemEnvironmentPrivilege" }))
                {
                    status = acpiDriver.DeviceIoControl(ctlCodeGetSamplingPeriod, null, ref outBuffer);

                    if (status != StatusSuccess)                    
                    {
                        Log.LogError("Non Success status occurred calling get monitor sampling period: " + status);
                        throw new DriverAccessException(string.Format("GetSamplingPeriod failed with driver status code {0}", status), status);
                    }                               
                }

                return BitConverter.ToUInt32(outBuffer, 0);
            }
            catch (Exception e)
            {
                Log.LogError(e +  "Exception occurred retrieving sampling period from ACPI driver");
                throw new DriverAccessException("Fatal exception occurred retrieving sampling period from ACPI driver", e);
            }
        }

        /// <summary>
        /// Assigned once in the constructor and used by every query.
        /// </summary>
        private IDriverWrapper acpiDriver = null;        
	}
}
