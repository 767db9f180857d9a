namespace BravaRex.HardwareServices.SystemSimulator
{
    /// <summary>
    /// One [XMP.profile] row: a control id of the memory profile and its display value.
    /// </summary>
    public class RawXmpInput
    {
        /// <summary>
        /// Gets or sets the control id.
        /// </summary>
        public uint Id { get; set; }

        /// <summary>
        /// Gets or sets the display precision.
        /// </summary>
        public int Precision { get; set; }

        /// <summary>
        /// Gets or sets the display value.
        /// </summary>
        public uint DisplayValue { get; set; }
    }
}
