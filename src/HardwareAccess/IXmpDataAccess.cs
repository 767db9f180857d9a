/*
 * Exposes two profiles of XMP control values, each entry holding a control id, precision, raw
 * value and formatted decimal value.
 */
namespace BravaRex.HardwareAccess
{
    using System.Collections.Generic;

    public class XmpControlData
    {
        public uint ControlId   { get; set; }

        public uint Precision   { get; set; }

        public uint Value       { get; set; }

        public decimal FormattedValue { get; set; }
    }

    public interface IXmpDataAccess
    {
        IEnumerable<XmpControlData> Profile1Values { get; }

        IEnumerable<XmpControlData> Profile2Values { get; }
    }
}
