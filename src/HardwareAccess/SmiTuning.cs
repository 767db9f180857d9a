namespace BravaRex.HardwareAccess
{
    using System.Collections.Generic;
    using System.Linq;

    using BravaRex.Common;
    using BravaRex.HardwareAccessInterfaces;
    using BravaRex.HardwareServices;

    /// <summary>
    /// The firmware device: it serves the controls the ACPI table lists, reads and writes their
    /// settings through the SMI service, and supplies their defaults. A setting the firmware
    /// stores takes effect at the next boot.
    /// </summary>
    public class SmiTuning : IHardwareAccessDevice
    {
        /// <summary>
        /// The ACPI control table.
        /// </summary>
        private readonly IAcpiHwInit acpiHwInit;

        /// <summary>
        /// The SMI service.
        /// </summary>
        private readonly ISmiHardwareService smiService;

        /// <summary>
        /// Initializes a new instance of the <see cref="SmiTuning"/> class.
        /// </summary>
        /// <param name="acpiHwInit">The ACPI control table.</param>
        /// <param name="smiService">The SMI service.</param>
        public SmiTuning(IAcpiHwInit acpiHwInit, ISmiHardwareService smiService)
        {
            Contract.Assert(acpiHwInit != null, "acpiHwInit must not be null");
            Contract.Assert(smiService != null, "smiService must not be null");
            this.acpiHwInit = acpiHwInit;
            this.smiService = smiService;
        }

        public bool SuppliesDefaultValue
        {
            get { return true; }
        }

        public bool IsRealTimeDevice
        {
            get { return false; }
        }

        public bool PromiscuousListener
        {
            get { return false; }
        }

        public IEnumerable<TuningControlData> TuningControls
        {
            get
            {
                Dictionary<uint, uint> settings = this.ReadSettings();
                return this.acpiHwInit.AvailableControls.Select(v =>
                {
                    decimal defaultValue = Display(v, v.DefaultBiosValue);
                    decimal active = settings.ContainsKey(v.ControlId) ? Display(v, settings[v.ControlId]) : defaultValue;
                    return new TuningControlData
                    {
                        ControlId = v.ControlId,
                        Active = active,
                        Default = defaultValue,
                        AtBoot = active,
                        SupportedValues = v.SupportedValues.Select(s => s.DisplayValue).ToList(),
                        Settable = v.SupportedValues.Any(),
                        RebootRequired = true,
                        SupportsDynamicMode = v.SupportsDynamicMode,
                    };
                }).ToList();
            }
        }

        public WriteResult Write(uint controlId, decimal value)
        {
            AcpiHardwareControlData control = this.acpiHwInit.AvailableControls.FirstOrDefault(v => v.ControlId == controlId);
            if (control == null)
            {
                return WriteResult.DontCare;
            }

            AcpiHardwareControlSetting setting = control.SupportedValues.FirstOrDefault(v => v.DisplayValue == value);
            if (setting == null)
            {
                Log.LogError("SMI: {0} is not a value of control {1}", value, ControlIdHelper.ControlIdToString(controlId));
                return WriteResult.Failed;
            }

            var entry = new SmiSettingEntry { ControlId = controlId, SettingValue = setting.HardwareValue };
            byte[] buffer = SmiHardwareSerialization.ToReadValues(SmiHardwareSerialization.GetBiosSettingHeader(), new[] { entry });
            return this.smiService.WriteValues(buffer) == 0 ? WriteResult.Success : WriteResult.Failed;
        }

        public decimal GetTuningControlByID(uint controlID)
        {
            AcpiHardwareControlData control = this.acpiHwInit.AvailableControls.FirstOrDefault(v => v.ControlId == controlID);
            Contract.Assert(control != null, "The firmware does not list control " + ControlIdHelper.ControlIdToString(controlID));
            uint setting;
            return this.ReadSettings().TryGetValue(controlID, out setting) ? Display(control, setting) : Display(control, control.DefaultBiosValue);
        }

        /// <summary>
        /// Gives the decimal shown for a raw value, or the raw value when the table does not list it.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="hardwareValue">The raw value.</param>
        /// <returns>The display value.</returns>
        private static decimal Display(AcpiHardwareControlData control, uint hardwareValue)
        {
            AcpiHardwareControlSetting setting = control.SupportedValues.FirstOrDefault(v => v.HardwareValue == hardwareValue);
            return setting != null ? setting.DisplayValue : hardwareValue;
        }

        /// <summary>
        /// Reads the settings the firmware stores.
        /// </summary>
        /// <returns>The raw settings by control id.</returns>
        private Dictionary<uint, uint> ReadSettings()
        {
            var settings = new Dictionary<uint, uint>();
            foreach (SmiSettingEntry entry in SmiHardwareSerialization.FromReadValues(this.smiService.ReadValues()))
            {
                settings[entry.ControlId] = entry.SettingValue;
            }

            return settings;
        }
    }
}
