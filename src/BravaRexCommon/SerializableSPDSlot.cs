namespace BravaRex.Common
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// An SPD slot in the form the service sends under the SerializedSpd key (XML).
    /// </summary>
    public class SerializableSPDSlot : ISPDSlot
    {
        public SpdVersion SpdVersion { get; set; }
        public DRAMType DRAMType { get; set; }
        public string DRAMTypeName { get; set; }
        public double SizeGb { get; set; }
        public string ModuleManufacturer { get; set; }
        public int WeekManufactured { get; set; }
        public int YearManufactured { get; set; }
        public string SerialNumber { get; set; }
        public string PartNumber { get; set; }
        public string DRAMManufacturer { get; set; }
        public string DRAMStepping { get; set; }
        public double MinFrequency { get; set; }
        public byte Index { get; set; }

        /// <summary>
        /// Gets or sets the XMP profile names, in profile id order (XML cannot hold a dictionary).
        /// </summary>
        public List<string> XmpNames { get; set; } = new List<string>();

        /// <inheritdoc />
        public Dictionary<uint, string> GetXmpNames()
        {
            return this.XmpNames.Select((name, i) => new { name, i }).ToDictionary(x => (uint)x.i, x => x.name);
        }
    }
}
