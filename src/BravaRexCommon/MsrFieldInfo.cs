namespace BravaRex.Common
{
    /// <summary>
    /// Where a named MSR field lives: register address, bit offset and bit length.
    /// </summary>
    public class MsrFieldInfo
    {
        /// <summary>
        /// Gets or sets the field.
        /// </summary>
        public MsrFieldId Id { get; set; }

        /// <summary>
        /// Gets or sets the register address.
        /// </summary>
        public ulong Address { get; set; }

        /// <summary>
        /// Gets or sets the lowest bit of the field.
        /// </summary>
        public int Offset { get; set; }

        /// <summary>
        /// Gets or sets the number of bits in the field.
        /// </summary>
        public int Length { get; set; }
    }
}
