/*
 * Describes one memory module slot, with its type, size, maker, production date, serial and part
 * numbers and named XMP entries. It can be filled through its setters or by copying an ISPDSlot.
 * The XMP names are kept private and copied both when they come in and when they go out, so no
 * caller shares the dictionary with the slot.
 */
using System;
using System.Collections.Generic;

namespace MineMex.ServiceInfo
{
    public class DIMMSlot : IDIMMSlot
    {
        /// <summary>
        /// Maps an XMP key to its name. Starts empty, so an instance built with the default
        /// constructor returns an empty map.
        /// </summary>
        private Dictionary<uint, string> _xmpNames = new Dictionary<uint, string>();

        public DIMMSlot()
        {
        }

        public DIMMSlot(BravaRex.Common.ISPDSlot copy)
        {
            this.SpdVersion = new SpdVersion(copy.SpdVersion);
            // Converts by numeric value with no range check, so a source value with no matching
            // DRAMType member is kept as an unnamed enum value.
            this.DRAMType = (DRAMType)copy.DRAMType;
            this.DRAMTypeName = copy.DRAMTypeName;
            this.SizeGb = copy.SizeGb;
            this.ModuleManufacturer = copy.ModuleManufacturer;
            this.WeekManufactured = copy.WeekManufactured;
            this.YearManufactured = copy.YearManufactured;
            this.SerialNumber = copy.SerialNumber;
            this.PartNumber = copy.PartNumber;
            this.DRAMManufacturer = copy.DRAMManufacturer;
            this.DRAMStepping = copy.DRAMStepping;
            this.MinFrequency = copy.MinFrequency;
            // Copies the entries so that later changes to the source's map don't reach this slot;
            // a null map from the source makes this constructor throw.
            this._xmpNames = new Dictionary<uint, string>(copy.GetXmpNames());
            this.Index = copy.Index;
        }

        public SpdVersion SpdVersion { get; set; }

        public string DRAMTypeName { get; set; }

        public DRAMType DRAMType { get; set; }

        public double SizeGb { get; set; }

        public double MinFrequency { get; set; }

        public double MinCL { get; set; }

        public double MinRCD { get; set; }

        public double MinRP { get; set; }

        public double MinRAS { get; set; }

        public double MinRFC { get; set; }

        public string ModuleManufacturer { get; set; }

        public int WeekManufactured { get; set; }

        public int YearManufactured { get; set; }

        public string SerialNumber { get; set; }

        public string PartNumber { get; set; }

        public string DRAMManufacturer { get; set; }

        public string DRAMStepping { get; set; }

        public Dictionary<uint, string> GetXmpNames()
        {
            // Returns a new dictionary each call, so callers can change the result without
            // touching the slot's own entries.
            return new Dictionary<uint, string>(_xmpNames);
        }

        public byte Index { get; set; }
    }
}
