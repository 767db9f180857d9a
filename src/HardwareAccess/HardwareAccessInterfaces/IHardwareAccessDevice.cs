/*
 * Contract for a device that writes and reads tuning controls by id, lists the controls it
 * exposes, and reports flags describing how it behaves.
 */
namespace BravaRex.HardwareAccessInterfaces
{
    using System.Collections.Generic;

    using BravaRex.Common;

    public interface IHardwareAccessDevice
    {
        WriteResult Write(uint controlId, decimal value);

        decimal GetTuningControlByID(uint controlID);

        bool SuppliesDefaultValue { get; }

        bool IsRealTimeDevice { get; }

        bool PromiscuousListener { get; }

        IEnumerable<TuningControlData> TuningControls { get; }
    }
}
