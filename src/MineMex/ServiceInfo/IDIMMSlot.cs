/*
 * Read-only description of one memory slot: SPD version, DRAM type as both enum and name, size in
 * gigabytes, manufacture week and year, identifying strings and the slot Index. GetXmpNames maps
 * uint keys to names.
 */
using System.Collections.Generic;

namespace MineMex.ServiceInfo
{
    public interface IDIMMSlot
    {
        SpdVersion SpdVersion { get; }
        string DRAMTypeName { get; }
        DRAMType DRAMType { get; }
        double SizeGb { get; }
        string ModuleManufacturer { get; }
        int WeekManufactured { get; }
        int YearManufactured { get; }
        string SerialNumber { get; }
        string PartNumber { get; }
        string DRAMManufacturer { get; }
        string DRAMStepping { get; }
        byte Index { get; }
        Dictionary<uint, string> GetXmpNames();
    }
}
