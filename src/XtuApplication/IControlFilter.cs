using BravaRex.Common;
using System.Collections.Generic;

namespace BravaRex.XtuApplication
{
    /// <summary>
    /// Defines an interface to filter or extend the input control list with new data.
    /// </summary>
    public interface IControlFilter
    {
        /// <summary>
        /// Allows the proposal layer to filter tuning controls.
        /// </summary>
        /// <param name="controlList">Canonical control list (previously passed
        /// through the aggregator layer).</param>
        /// <returns>A filtered set of controls.</returns>
        IList<TuningControlData> FilterControlList(IList<TuningControlData> controlList);
    }
}
