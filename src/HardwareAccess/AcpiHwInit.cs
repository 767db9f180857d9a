namespace BravaRex.HardwareAccess
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using BravaRex.Common;
    using BravaRex.HardwareServices;

    /// <summary>
    /// Reads the firmware's control table through ACPI once, and hands the SMI service the
    /// addresses it is reached at. A control that counts its values (up to the discrete values
    /// flag) takes the listed discrete values; one that counts none spans its BIOS range, each BIOS
    /// step one even step of the display range. Display values carry Precision decimal places.
    /// </summary>
    public class AcpiHwInit : IAcpiHwInit
    {
        /// <summary>
        /// The controls the firmware reports.
        /// </summary>
        private readonly List<AcpiHardwareControlData> availableControls = new List<AcpiHardwareControlData>();

        /// <summary>
        /// Initializes a new instance of the <see cref="AcpiHwInit"/> class.
        /// </summary>
        /// <param name="acpiService">The ACPI service.</param>
        /// <param name="smiService">The SMI service, told its addresses.</param>
        public AcpiHwInit(IAcpiHardwareService acpiService, ISmiHardwareService smiService)
        {
            Contract.Assert(acpiService != null, "acpiService must not be null");
            Contract.Assert(smiService != null, "smiService must not be null");

            try
            {
                uint errorCode;
                byte[] data;
                acpiService.GetAvailableControls(out errorCode, out data);
                if (errorCode == 0 && data != null)
                {
                    foreach (AcpiControlInfo control in AcpiHardwareSerialization.FromGetAvailableControls(data))
                    {
                        this.availableControls.Add(new AcpiHardwareControlData
                        {
                            ControlId = control.Id,
                            DefaultBiosValue = control.DefaultValue,
                            Precision = control.Precision,
                            SupportedValues = ReadSupportedValues(acpiService, control),
                        });
                    }
                }

                this.BiosSupported = this.availableControls.Count > 0;
                this.SmiAddress = acpiService.GetSmiCommandValue();
                uint physicalAddress;
                acpiService.GetSmiPhysicalAddress(out errorCode, out physicalAddress);
                this.SmiPhysicalAddress = physicalAddress;
                smiService.SetSmiAddress(this.SmiAddress);
                smiService.SetSmiPhysicalAddress(this.SmiPhysicalAddress);
            }
            catch (Exception e)
            {
                Log.LogError(e, "Reading the ACPI control table failed");
            }

            Log.LogInformation("ACPI reports {0} controls, SMI address 0x{1:X}", this.availableControls.Count, this.SmiAddress);
        }

        public IEnumerable<AcpiHardwareControlData> AvailableControls
        {
            get { return this.availableControls; }
        }

        public uint SmiAddress { get; private set; }

        public bool BiosSupported { get; private set; }

        public uint SmiPhysicalAddress { get; private set; }

        /// <summary>
        /// Places the decimal point of a display value.
        /// </summary>
        /// <param name="value">The display value without its point.</param>
        /// <param name="precision">The number of decimal places.</param>
        /// <returns>The value.</returns>
        internal static decimal Scale(decimal value, int precision)
        {
            for (int i = 0; i < precision; i++)
            {
                value /= 10;
            }

            return value;
        }

        /// <summary>
        /// Lists the values a control accepts.
        /// </summary>
        /// <param name="acpiService">The ACPI service.</param>
        /// <param name="control">The control.</param>
        /// <returns>Each raw value with the decimal shown for it.</returns>
        private static List<AcpiHardwareControlSetting> ReadSupportedValues(IAcpiHardwareService acpiService, AcpiControlInfo control)
        {
            var settings = new List<AcpiHardwareControlSetting>();
            if (control.ValueCount > 0)
            {
                uint errorCode;
                byte[] data;
                acpiService.GetSupportedDiscreteValues(control.Id, out errorCode, out data);
                if (errorCode == 0 && data != null)
                {
                    settings.AddRange(AcpiHardwareSerialization.FromGetSupportedDiscreteValues(data).Select(
                        v => new AcpiHardwareControlSetting { HardwareValue = v.BiosValue, DisplayValue = Scale(v.DisplayValue, control.Precision) }));
                }

                return settings;
            }

            decimal biosSpan = control.MaximumBiosValue - control.MinimumBiosValue;
            for (uint value = control.MinimumBiosValue; value <= control.MaximumBiosValue; value++)
            {
                decimal display = control.MinimumDisplayValue;
                if (biosSpan > 0)
                {
                    display += (value - control.MinimumBiosValue) * (control.MaximumDisplayValue - (decimal)control.MinimumDisplayValue) / biosSpan;
                }

                settings.Add(new AcpiHardwareControlSetting { HardwareValue = value, DisplayValue = Scale(display, control.Precision) });
                if (value == uint.MaxValue)
                {
                    break;
                }
            }

            return settings;
        }
    }
}
