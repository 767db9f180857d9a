namespace BravaRex.Common
{
    /// <summary>
    /// Named bit fields of model-specific registers; <c>MsrFieldInfo</c> gives each its register
    /// address, bit offset and length.
    /// </summary>
    public enum MsrFieldId
    {
        /// <summary>Turbo power/current limit: TDP override enable (bit 15).</summary>
        NehalemTdpEnable,

        /// <summary>Turbo power/current limit: TDC override enable (bit 31).</summary>
        NehalemTdcEnable,

        /// <summary>Package power limit lock (bit 63).</summary>
        CoreIaTdpLock,

        /// <summary>Graphics power limit lock (bit 31).</summary>
        CoreGfxTdpLock,

        /// <summary>Platform power limit 1 (bits 14:0).</summary>
        PlatformPowerLimit1,

        /// <summary>Miscellaneous power management, bits 20:18.</summary>
        MISC_PWR_MGMT_18_20,
    }
}
