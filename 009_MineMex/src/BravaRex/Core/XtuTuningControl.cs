using System;
using System.Collections.Generic;

namespace BravaRex.Core
{
    /// <summary>
    /// Snapshot of one tuning control, holding its default, active, proposed and boot values side
    /// by side.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Structs are currently not compared")]
    public struct XtuTuningControl
    {
        public UInt32 Id { get; set; }
        public decimal DefaultValue { get; set; }
        public decimal ActiveValue { get; set; }
        public decimal ProposedValue { get; set; }
        public decimal BootValue { get; set; }
        public bool RequiresReboot { get; set; }

        /// <summary>
        /// SupportedValues is a settable List in a struct, so copies of the struct share one list
        /// instance.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Does not matter")]
        public List<decimal> SupportedValues { get; set; }
        public bool ReadOnly { get; set; }
        public bool Enabled { get; set; }
        public bool RealtimeOnly { get; set; }
        public bool IsFavoredCore { get; set; }
    }
}
