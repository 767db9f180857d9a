/*
 * Holds one monitor entry: its id, raw hardware value, converted decimal value, and minimum and
 * maximum values.
 */
namespace BravaRex.HardwareAccess
{
    using BravaRex.Common;
    public class HardwareMonitorDetail
    {
        public uint Id { get; set; }

        public uint HardwareValue { get; set; }

        public decimal Value { get; set; }

        public decimal MinimumValue { get; set; }

        public decimal MaximumValue { get; set; }
    }
}
