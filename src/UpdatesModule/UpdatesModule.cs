/*
 * Prism module that places the updates screen in the app's feature region.
 */
using Prism.Modularity;
using Prism.Regions;
using IXVEVO.Omen.CommonLib.Events;

namespace IXVEVO.Omen.UpdatesModule
{
    public class UpdatesModule : IModule
    {
        private IRegionManager _regionManager;
        public UpdatesModule(IRegionManager regionManager)
        {
            _regionManager = regionManager;
        }

        #region IModule Members

        /// <summary>
        /// Registers the updates view with the feature region.
        /// </summary>
        public void Initialize()
        {
            // The region creates UpdatesControl when it is built, so the module only records the
            // pairing here.
            _regionManager.RegisterViewWithRegion("FeatureRegion", typeof(Views.UpdatesControl));

        }
        #endregion
    }
}
