namespace MineMex.Profile
{
    /// <summary>
    /// A control value together with the text shown for it.
    /// </summary>
    public class TuningValue
    {
        /// <summary>
        /// Creates an empty value.
        /// </summary>
        public TuningValue()
        {
        }

        /// <summary>
        /// Copies a value, so the copy can change without touching the original.
        /// </summary>
        /// <param name="copy">The value to copy.</param>
        public TuningValue(TuningValue copy)
        {
            this.Value = copy?.Value ?? 0;
            this.Display = copy?.Display;
        }

        /// <summary>
        /// Gets or sets the value in the units the profile shows.
        /// </summary>
        public decimal Value { get; set; }

        /// <summary>
        /// Gets or sets the display text.
        /// </summary>
        public string Display { get; set; }
    }
}
