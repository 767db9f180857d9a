using System.Collections.Generic;
using BravaRex.Common;

namespace BravaRex.XtuApplication
{
    /// <summary>
    /// Has no lock of its own, so Write and the TuningControls getter rely on the caller holding
    /// the global service lock for the whole call. Interleaved calls from two threads could mix
    /// partially applied control state.
    /// </summary>
    public interface ITuningAggregation
    {
        /*
         * This method writes the value of a single tuning control, identified by its control id.
         * The interface library will invoke the enumerated control features in order to set
         * the control properly.
         * NOTE: This method is for the new base, buffer, and derived controls.
         * NOTE: This method is not thread-safe. It must be invoked only in global service lock.
         */
        bool Write(uint controlId, decimal value, bool skipRealTime);
        /*
         * This property returns a list of tuning controls, configured with the current
         * hardware capabilities, and filled in with the currently programmed values.
         * NOTE: This method is not thread-safe. It must be invoked only in global service lock.
         */
        IEnumerable<TuningControlData> TuningControls
        {
            // Each read gives controls configured for the current hardware and filled with the
            // values programmed at that moment.
            get;
        }
        /*
        * This method returns the value for a tuning control that is read from MSRs.
        */
        decimal GetTuningControlByID(uint controlID);
    }
}
