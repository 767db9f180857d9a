namespace BravaRex.Common
{
    /// <summary>
    /// The service's switches read from the registry.
    /// </summary>
    public interface IRegistryAbstraction
    {
        /// <summary>
        /// Gets a value indicating whether the OC button logs its debugging detail.
        /// </summary>
        bool EvritraOcButtonDebug { get; }

        /// <summary>
        /// Gets a value indicating whether the OC utility control logs its debugging detail.
        /// </summary>
        bool EvritraOcDebug { get; }

        /// <summary>
        /// Gets a value indicating whether the OC utility profile check is skipped.
        /// </summary>
        bool DisableEvritraProfileCheck { get; }
    }
}
