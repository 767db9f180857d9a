// Stand-in for Prism's module contract, with the one member the updates module implements.
namespace Prism.Modularity
{
    /// <summary>
    /// A module that the host loads and initializes.
    /// </summary>
    public interface IModule
    {
        /// <summary>
        /// Called by the host once the module is loaded.
        /// </summary>
        void Initialize();
    }
}
