namespace BravaRex.HardwareAccess
{
    using System.Collections.Generic;

    /// <summary>
    /// The access object should provide the feautres available
    /// to tune all the clocks that ICC has access to
    /// </summary>
    public interface IIccTuningAccess
    {
        /// <summary>
        /// Only clocks listed here can be given to WriteClock.
        /// </summary>
        IEnumerable<IccClock> SupportedClocks
        {
            get;
        }

        /// <summary>
        /// Returns false when the write fails.
        /// </summary>
        bool WriteClock(uint controlId, decimal value);
    }
}
