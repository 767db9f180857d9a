namespace BravaRex.HardwareServices
{
    using System;
    using BravaRex.Common;

    /// <summary>
    /// Service to read and write MCHBAR registers
    /// </summary>
    /// <remarks>Use this class to hook up to a simulator</remarks>
    public class NullMchbarService : IMchBarService
    {
        public NullMchbarService()
        {
        }

        /// <summary>
        /// Reads from the MCHBAR BAR offset 
        /// </summary>
        /// <param name="offset">MCHBAR offset</param>
        /// <param name="dataWidthInBytes">The data size width to read</param>
        /// <returns>value read from the BAR</returns>
        public uint ReadMchBarOffset(MchBarOffset offset, uint dataWidthInBytes)
        {
            // The graphics TCC (temperature target) offset reads as 255 and every other offset reads as 0,
            // whatever width is asked for.
            return offset == MchBarOffset.GraphicsTccOffset ? (uint)Byte.MaxValue : 0;
        }

        /// <summary>
        /// Writes to the MCHBAR BAR offset 
        /// </summary>
        /// <param name="offset">MCHBAR offset</param>
        /// <param name="value">value to write</param>
        /// <param name="dataWidthInBytes">The data size width to write</param>
        public uint WriteMchBarOffset(MchBarOffset offset, uint value, uint dataWidthInBytes)
        {
            // The write only goes to the log; no state changes, so later reads still return the
            // fixed values above.
            Log.LogInformation("WriteMchbarOffset called for offset: " + offset + " for value: " + value);
            return 0;
        }
    }
}
