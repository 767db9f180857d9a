/*
 * Given a control and a target value, StepChange returns a sequence of decimal values.
 */
namespace BravaRex.HardwareAccess
{
    using System.Collections.Generic;

    using BravaRex.Common;

    public interface IWriteStepping
    {
        IEnumerable<decimal> StepChange(TuningControlData tuningControlData, decimal writeValue);
    }
}
