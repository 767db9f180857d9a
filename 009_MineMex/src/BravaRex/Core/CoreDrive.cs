using System;

namespace BravaRex.Core
{
    /// <summary>
    /// Plain value struct with no custom equality, so copies compare only by default field-wise
    /// value equality.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Structs are currently not compared")]
    public struct CoreDrive
    {
        public string DriveModel { get; set; }
        public string SerialNum { get; set; }
        public string FirmwareRev { get; set; }
        public UInt32 ControlCode { get; set; }
        /// <summary>
        /// RaidSetIndex and RaidSetType are plain integers; nothing here ties them to IsRaided.
        /// </summary>
        public Int32 RaidSetIndex { get; set; }
        public Int32 RaidSetType { get; set; }
        public Boolean IsRaided { get; set; }
    }
}
