namespace BravaRex.XtuApplication
{
    /// <summary>
    /// Describes a dependency and its configuration.
    /// </summary>
    public class DependencyItem
    {
        /// <summary>
        /// Id of the control this dependency refers to.
        /// </summary>
        public uint ControlId { get; set; }
        public decimal Value { get; set; }
        public bool Enabled { get; set; }
    }
}
