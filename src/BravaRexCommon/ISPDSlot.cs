namespace BravaRex.Common
{
    using System.Collections.Generic;

    /// <summary>
    /// SPD details of one memory slot as the service reports them.
    /// </summary>
    public interface ISPDSlot
    {
        SpdVersion SpdVersion { get; }
        DRAMType DRAMType { get; }
        string DRAMTypeName { get; }
        double SizeGb { get; }
        string ModuleManufacturer { get; }
        int WeekManufactured { get; }
        int YearManufactured { get; }
        string SerialNumber { get; }
        string PartNumber { get; }
        string DRAMManufacturer { get; }
        string DRAMStepping { get; }
        double MinFrequency { get; }
        byte Index { get; }

        /// <summary>
        /// Maps XMP profile ids to their names.
        /// </summary>
        /// <returns>The names.</returns>
        Dictionary<uint, string> GetXmpNames();
    }
}
