/*
 * Pairs a raw hardware value with the decimal value shown for it.
 */
namespace BravaRex.HardwareAccess
{
    public class AcpiHardwareControlSetting
    {
        public uint HardwareValue { get; set; }

        public decimal DisplayValue { get; set; }
    }
}
