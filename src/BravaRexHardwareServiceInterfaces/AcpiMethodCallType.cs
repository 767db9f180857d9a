using System.Diagnostics.CodeAnalysis;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Defines the types of ACPI low level calls supported by the ACPI BIOS.
    /// </summary>
    public enum AcpiMethodCallType
    {
        /// <summary>
        /// AcpiGetAvailableControls.
        /// </summary>
        GetAvailableControls,

        /// <summary>
        /// AcpiGetSupportedDiscreteValues.
        /// </summary>
        GetSupportedDiscreteValues,

        /// <summary>
        /// AcpiGetXmpData.
        /// </summary>
        GetXmpData,

        /// <summary>
        /// AcpiGetSmiCommandValue.
        /// </summary>
        GetSmiCommandValue,

        /// <summary>
        /// AcpiRead.
        /// </summary>
        Read,

        /// <summary>
        /// AcpiWrite.
        /// </summary>
        Write,

        /// <summary>
        /// AcpiGetTemperatureSensorData.
        /// </summary>
        GetTemperatureSensorData,

        /// <summary>
        /// AcpiGetVoltageSensorData.
        /// </summary>
        GetVoltageSensorData,

        /// <summary>
        /// AcpiGetFanSensorData.
        /// </summary>
        GetFanSensorData,

        /// <summary>
        /// AcpiGetSamplingPeriod.
        /// </summary>
        GetSamplingPeriod,

        /// <summary>
        /// AcpiGetInterfaceVersion.
        /// </summary>
        GetInterfaceVersion,

        /// <summary>
        /// AcpiGetSmiPhysicalAddress.
        /// </summary>
        GetSmiPhysicalAddress,
    }
}
