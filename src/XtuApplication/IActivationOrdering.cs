using BravaRex.Common;
using System.Collections.Generic;

namespace BravaRex.XtuApplication
{
    /// <summary>
    /// This interface provides the ability to sort the order of activation based
    /// on a predefined prioritization.
    /// </summary>
    public interface IActivationOrdering
    {
        /// <summary>
        /// The activation sorting method.
        /// </summary>
        /// <param name="changeList"> change list to be sorted</param>
        /// <returns> sorted change list</returns>
        IEnumerable<ProposableTuningControl> OrderActivation(IEnumerable<ProposableTuningControl> changeList);
    }
}
