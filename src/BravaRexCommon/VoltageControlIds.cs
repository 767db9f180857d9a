namespace BravaRex.Common
{
    /// <summary>
    /// The control ids of one voltage domain.
    /// </summary>
    public struct VoltageControlIds
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VoltageControlIds"/> struct.
        /// </summary>
        /// <param name="overrideId">The voltage override control id.</param>
        public VoltageControlIds(uint overrideId)
        {
            this.OverrideId = overrideId;
        }

        /// <summary>
        /// Gets the voltage override control id (0 shows as "Default").
        /// </summary>
        public uint OverrideId { get; }
    }
}
