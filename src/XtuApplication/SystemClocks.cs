/*
 * Reports the reference clock frequency as the active value of control 1 among the tuning
 * interface's available controls. If the tuning object, its control list or that control is
 * missing, it logs an error and returns a fallback of 100; every successful read is logged as
 * well.
 */
using BravaRex.Common;
using System.Linq;

namespace BravaRex.XtuApplication
{
    public class SystemClocks
    {
        public SystemClocks(ITuning tuning)
        {
            Contract.Assert(tuning != null, "tuning should be null.");
            this.xtuTuning = tuning;
        }

        /// <summary>
        /// Returns the current reference frequency.
        /// </summary>
        public decimal ReferenceClock
        {
            get
            {
                // Reading the property again repeats this lookup, so a change to the active value
                // shows up on the next read.
                if (xtuTuning != null && xtuTuning.AvailableControls != null)
                {
                    ProposableTuningControl control = xtuTuning.AvailableControls.FirstOrDefault(c => c.ControlId == 1);

                    if (control != null)
                    {
                        Log.LogImportant("System Clocks found valid BCLK implementation. Using reference frequency value of " + control.Active);
                        return control.Active;
                    }
                }

                Log.LogError("System Clocks found no valid BCLK implementation in bios.");
                // This fallback is used in each of the three missing cases.
                return RefFreqDefault;
            }
        }

        const decimal RefFreqDefault = 100m;
        ITuning xtuTuning;
        
    }
}
