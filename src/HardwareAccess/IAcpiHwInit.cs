/*
 * Exposes the available ACPI controls, a BIOS-support flag, an SMI address and an SMI physical
 * address.
 */
namespace BravaRex.HardwareAccess
{
    using System.Collections.Generic;
    public interface IAcpiHwInit
    {
        IEnumerable<AcpiHardwareControlData> AvailableControls { get; }
        uint SmiAddress { get; }
        bool BiosSupported { get; }
        uint SmiPhysicalAddress { get; }
    }
}
