using System.Collections.Generic;

namespace MineMex.Profile
{
    /// <summary>
    /// A list of control values to propose, or the values a proposal gave back.
    /// </summary>
    public class XtuTuningChangeList
    {
        /// <summary>
        /// Gets or sets the control values.
        /// </summary>
        public List<TuningItem> ProposedValues { get; set; } = new List<TuningItem>();

        /// <summary>
        /// Gets or sets a value indicating whether the changes need a reboot.
        /// </summary>
        public bool RebootRequired { get; set; }
    }
}
