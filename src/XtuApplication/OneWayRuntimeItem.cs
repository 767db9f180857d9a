namespace BravaRex.XtuApplication
{
    /// <summary>
    /// Defines a one-way runtime control requirement and the proper action
    /// to take when requested from overclock proposal upon change.
    /// </summary>
    public class OneWayRuntimeItem
    {
        /// <summary>
        /// Control id of this runtime requirement.
        /// </summary>
        public uint ControlId { get; set; }

        /// <summary>
        /// Value of the runtime requirement.
        /// </summary>
        public decimal Value { get; set; }

        /// <summary>
        /// Reboot flag. If true, the value represents a value
        /// that requires a system reboot, otherwise only a driver reload
        /// is required.
        /// </summary>
        public bool RebootRequired { get; set; }
    }
}
