namespace BravaRex.HardwareServices.SystemSimulator
{
    /// <summary>
    /// One [MSR_OVERLOADS] row: a named MSR field (an MsrFieldId name) and the value put into it.
    /// </summary>
    public class MsrOverload
    {
        /// <summary>
        /// Gets or sets the field name.
        /// </summary>
        public string Field { get; set; }

        /// <summary>
        /// Gets or sets the field value text.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Gets the field value.
        /// </summary>
        public ulong ActualValue
        {
            get { return TableReader.ParseNumber(this.Value); }
        }
    }
}
