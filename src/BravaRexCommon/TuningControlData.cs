namespace BravaRex.Common
{
    using System.Collections.Generic;

    /// <summary>
    /// A tuning control as a hardware device reports it: its id, values and what may be done with it.
    /// </summary>
    public class TuningControlData
    {
        /// <summary>Gets or sets the control id.</summary>
        public uint ControlId { get; set; }

        /// <summary>Gets or sets the default value.</summary>
        public decimal Default { get; set; }

        /// <summary>Gets or sets the value in effect now.</summary>
        public decimal Active { get; set; }

        /// <summary>Gets or sets the value the system booted with.</summary>
        public decimal AtBoot { get; set; }

        /// <summary>Gets or sets the values the control accepts.</summary>
        public IEnumerable<decimal> SupportedValues { get; set; }

        /// <summary>Gets or sets a value indicating whether the control can be written.</summary>
        public bool Settable { get; set; }

        /// <summary>Gets or sets a value indicating whether a change takes effect only after a reboot.</summary>
        public bool RebootRequired { get; set; }

        /// <summary>Gets or sets a value indicating whether the control can be changed while the system runs.</summary>
        public bool SupportsDynamicMode { get; set; }
    }
}
