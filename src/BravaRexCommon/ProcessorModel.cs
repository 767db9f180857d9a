namespace BravaRex.Common
{
    /// <summary>
    /// Processor models that the tuning rules tell apart within a family.
    /// </summary>
    public enum ProcessorModel
    {
        /// <summary>The model is not known.</summary>
        Unknown = 0,

        /// <summary>Broadwell EP.</summary>
        BroadwellEP,

        /// <summary>Skylake client.</summary>
        SkylakeClient,

        /// <summary>Skylake server.</summary>
        SkylakeServer,

        /// <summary>Kaby Lake G (Agate Canyon).</summary>
        AgateCanyon,

        /// <summary>Coffee Lake.</summary>
        CoffeeLake,
    }
}
