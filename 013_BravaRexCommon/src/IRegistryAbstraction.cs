namespace BravaRex.Common
{
    /// <summary>
    /// The service's switches kept in the registry.
    /// </summary>
    public interface IRegistryAbstraction
    {
        /// <summary>Gets a value indicating whether the OC utility runs in debug mode.</summary>
        bool EvritraOcDebug { get; }

        /// <summary>Gets a value indicating whether the OC button runs in debug mode.</summary>
        bool EvritraOcButtonDebug { get; }

        /// <summary>Gets a value indicating whether the profile signature check is switched off.</summary>
        bool DisableEvritraProfileCheck { get; }
    }
}
