using System.Diagnostics.CodeAnalysis;

namespace BravaRex.XtuApplication
{
    /// <summary>
    /// Derived class that includes additional fields needed by the UI.
    /// </summary>
    public class ProposableTuningControl : Common.TuningControlData {

        /// <summary>
        /// Constructs a new instance of the ProposableTuningControl class.
        /// </summary>        
        public ProposableTuningControl() { }

        /// <summary>
        /// Gets or sets the proposed value, i.e. the value that will be or has been applied to the system
        /// when it is rebooted.
        /// </summary>        
        public decimal Proposed { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating that the control is enabled, i.e. available for tuning on the system.
        /// </summary>        
        public bool Enabled { get; set; }
    }
}
