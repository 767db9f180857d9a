// Stand-in for Prism's navigation context: the parameters handed to the navigated view.
namespace Prism.Regions
{
    /// <summary>
    /// Describes one navigation request.
    /// </summary>
    public class NavigationContext
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NavigationContext"/> class.
        /// </summary>
        /// <param name="parameters">The navigation parameters.</param>
        public NavigationContext(NavigationParameters parameters)
        {
            this.Parameters = parameters ?? new NavigationParameters();
        }

        /// <summary>
        /// Gets the navigation parameters.
        /// </summary>
        public NavigationParameters Parameters { get; }
    }
}
