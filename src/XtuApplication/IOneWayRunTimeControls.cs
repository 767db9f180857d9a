using BravaRex.Common;
using System.Collections.Generic;

namespace BravaRex.XtuApplication
{
    /*
     * One way run-time controls are implemented by communication modules which are given a base, buffer, or derived
     * pls control's post-apply value, change that, and store back a new value that will be provided to XTU as the
     * "read-back" value. In essence, the module will register for write notification from XTU (through the helper library)
     * and take the written control value, potentially change it, and then store it back as the "read-back" value.
     */
    public interface IOneWayRunTimeControls
    {
        /*
            * Collection of specific one-way controls with your module-specific enumeration values for each control setting and its
            * currently active value.
            */
        IEnumerable<OneWayRuntimeItem> UpdateRuntimeStatus(IEnumerable<ProposableTuningControl> tuningState);

        /*
         * Tells whether the run-time resolver that a reboot option names is applied.
         */
        bool GetRebootOption(XtuRebootOption rebootOption);

        /*
         * Applies or stops applying the run-time resolver that a reboot option names.
         */
        void SetRebootOption(XtuRebootOption rebootOption, bool enabled);
    }
}
