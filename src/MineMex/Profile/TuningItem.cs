namespace MineMex.Profile
{
    /// <summary>
    /// One control's value in a change list.
    /// </summary>
    public class TuningItem
    {
        /// <summary>
        /// Creates an empty item (for serialization).
        /// </summary>
        public TuningItem()
        {
        }

        /// <summary>
        /// Creates an item for a control.
        /// </summary>
        /// <param name="controlId">The control id.</param>
        /// <param name="proposedValue">The value.</param>
        /// <param name="isEnabled">Whether the control is enabled.</param>
        /// <param name="isRebootRequired">Whether the value needs a reboot.</param>
        public TuningItem(string controlId, TuningValue proposedValue, bool isEnabled, bool isRebootRequired)
        {
            this.ControlId = controlId;
            this.ProposedValue = proposedValue;
            this.IsEnabled = isEnabled;
            this.IsRebootRequired = isRebootRequired;
        }

        /// <summary>
        /// Gets or sets the control id.
        /// </summary>
        public string ControlId { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public TuningValue ProposedValue { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the control is enabled.
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the value needs a reboot.
        /// </summary>
        public bool IsRebootRequired { get; set; }
    }
}
