// Stand-in for Prism's region manager contract, with the one member the updates module calls.
namespace Prism.Regions
{
    using System;

    /// <summary>
    /// Holds the views that go into the shell's named regions.
    /// </summary>
    public interface IRegionManager
    {
        /// <summary>
        /// Registers a view type to be shown in the named region.
        /// </summary>
        /// <param name="regionName">The region's name.</param>
        /// <param name="viewType">The view's type.</param>
        /// <returns>This region manager.</returns>
        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);
    }
}
