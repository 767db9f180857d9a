/*
 * Describes one ACPI hardware control: its id, BIOS default, realtime and dynamic-mode support,
 * precision, and its allowed settings.
 */
namespace BravaRex.HardwareAccess
{
    using System.Collections.Generic;

    public class AcpiHardwareControlData
    {
        public uint ControlId { get; set; }

        public uint DefaultBiosValue { get; set; }

        public bool SupportsRealtime { get; set; }

        public bool SupportsDynamicMode { get; set; }

        public int Precision { get; set; }

        /// <summary>
        /// Each entry pairs a raw hardware value with its displayed decimal.
        /// </summary>
        public IEnumerable<AcpiHardwareControlSetting> SupportedValues { get; set; }
    }
}
