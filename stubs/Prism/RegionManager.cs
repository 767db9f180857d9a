// Stand-in for Prism's region manager: it records which view types each region is given.
namespace Prism.Regions
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Records the view registrations per region.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        private readonly Dictionary<string, List<Type>> views = new Dictionary<string, List<Type>>();

        /// <inheritdoc/>
        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            if (!this.views.TryGetValue(regionName, out var list))
            {
                this.views[regionName] = list = new List<Type>();
            }

            list.Add(viewType);
            return this;
        }

        /// <summary>
        /// Gets the view types registered with the named region, in registration order.
        /// </summary>
        /// <param name="regionName">The region's name.</param>
        /// <returns>The view types; empty when the region has none.</returns>
        public IReadOnlyList<Type> GetRegisteredViews(string regionName)
        {
            return this.views.TryGetValue(regionName, out var list) ? list : new List<Type>();
        }
    }
}
