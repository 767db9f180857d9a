// Stand-in for Prism's navigation callbacks, as the updates view model implements them.
namespace Prism.Regions
{
    /// <summary>
    /// A view or view model that takes part in region navigation.
    /// </summary>
    public interface INavigationAware
    {
        /// <summary>
        /// Called when the view is navigated to.
        /// </summary>
        /// <param name="navigationContext">The navigation request.</param>
        void OnNavigatedTo(NavigationContext navigationContext);

        /// <summary>
        /// Tells whether this instance handles the navigation request.
        /// </summary>
        /// <param name="navigationContext">The navigation request.</param>
        /// <returns>True when this instance is reused for the request.</returns>
        bool IsNavigationTarget(NavigationContext navigationContext);

        /// <summary>
        /// Called when the view is navigated away from.
        /// </summary>
        /// <param name="navigationContext">The navigation request.</param>
        void OnNavigatedFrom(NavigationContext navigationContext);
    }
}
