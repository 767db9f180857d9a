namespace BravaRex.Common
{
    /// <summary>
    /// Identifies a field of a model-specific register.
    /// </summary>
    public enum MsrFieldId
    {
        /// <summary>The turbo-related bits 18 to 20 of MISC_PWR_MGMT.</summary>
        MISC_PWR_MGMT_18_20,

        /// <summary>The Nehalem TDC limit enable.</summary>
        NehalemTdcEnable,

        /// <summary>The Nehalem TDP limit enable.</summary>
        NehalemTdpEnable,

        /// <summary>The IA core TDP lock.</summary>
        CoreIaTdpLock,

        /// <summary>The graphics core TDP lock.</summary>
        CoreGfxTdpLock,

        /// <summary>The platform power limit 1.</summary>
        PlatformPowerLimit1,
    }
}
