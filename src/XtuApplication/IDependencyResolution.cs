using BravaRex.Common;
using System.Collections.Generic;

namespace BravaRex.XtuApplication
{
    /// <summary>
    /// Defines an interface used to implement dependency resolution code (e.g. control A is dependent on B and C --
    /// changing control value A will cause enable/disable of B and C as the proposed tuning state changes). Dependency
    /// resolution is a side-effectful operation and may change additional values within the proposed state collection.
    /// </summary>
    public interface IDependencyResolution
    {
        /// <summary>
        /// Resolves the dependencies for a tuning proposal.
        /// </summary>
        /// <param name="tuningState">The tuning state.</param>
        /// <param name="tuningProposal">The tuning proposal.</param>
        /// <returns> return the dependency items list as a result.</returns>
        IEnumerable<DependencyItem> ResolveDependencies(IEnumerable<ProposableTuningControl> tuningState, IEnumerable<TuningProposal> tuningProposal);
    }
}
