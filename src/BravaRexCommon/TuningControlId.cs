namespace BravaRex.Common
{
    /// <summary>
    /// Named tuning control ids. An id that the code also uses as a literal keeps that literal's
    /// value: 19 memory ratio, 26 turbo enable, 47 and 48 the package power limits, 63 the runtime
    /// turbo override, 192 to 217 (without 194) the real-time memory timings.
    /// </summary>
    public enum TuningControlId : uint
    {
        /// <summary>The MemoryRatio control.</summary>
        MemoryRatio = 19,

        /// <summary>The TurboModeEnable control.</summary>
        TurboModeEnable = 26,

        /// <summary>The PackageShortTdpLimit control.</summary>
        PackageShortTdpLimit = 47,

        /// <summary>The PackageTdpLimit control.</summary>
        PackageTdpLimit = 48,

        /// <summary>The ProcessorERuntimeTurboOverride control.</summary>
        ProcessorERuntimeTurboOverride = 63,

        /// <summary>The MemoryTiming1RealTimeSetting control.</summary>
        MemoryTiming1RealTimeSetting = 192,

        /// <summary>The MemoryTiming2RealTimeSetting control.</summary>
        MemoryTiming2RealTimeSetting = 193,

        /// <summary>The MemoryTiming4RealTimeSetting control.</summary>
        MemoryTiming4RealTimeSetting = 195,

        /// <summary>The MemoryTiming5RealTimeSetting control.</summary>
        MemoryTiming5RealTimeSetting = 196,

        /// <summary>The MemoryTimingCas2RealTimeSetting control.</summary>
        MemoryTimingCas2RealTimeSetting = 197,

        /// <summary>The MemoryTimingCas3RealTimeSetting control.</summary>
        MemoryTimingCas3RealTimeSetting = 198,

        /// <summary>The MemoryTimingCas4RealTimeSetting control.</summary>
        MemoryTimingCas4RealTimeSetting = 199,

        /// <summary>The MemoryTimingCas5RealTimeSetting control.</summary>
        MemoryTimingCas5RealTimeSetting = 200,

        /// <summary>The MemoryTimingCas6RealTimeSetting control.</summary>
        MemoryTimingCas6RealTimeSetting = 201,

        /// <summary>The MemoryTimingCas7RealTimeSetting control.</summary>
        MemoryTimingCas7RealTimeSetting = 202,

        /// <summary>The MemoryTimingCas8RealTimeSetting control.</summary>
        MemoryTimingCas8RealTimeSetting = 203,

        /// <summary>The MemoryTimingCas12RealTimeSetting control.</summary>
        MemoryTimingCas12RealTimeSetting = 204,

        /// <summary>The MemoryTimingCas13RealTimeSetting control.</summary>
        MemoryTimingCas13RealTimeSetting = 205,

        /// <summary>The MemoryTimingCas14RealTimeSetting control.</summary>
        MemoryTimingCas14RealTimeSetting = 206,

        /// <summary>The MemoryTimingCas16RealTimeSetting control.</summary>
        MemoryTimingCas16RealTimeSetting = 207,

        /// <summary>The MemoryTimingCpcRealTimeSetting control.</summary>
        MemoryTimingCpcRealTimeSetting = 208,

        /// <summary>The MemoryTimingCpdRealTimeSetting control.</summary>
        MemoryTimingCpdRealTimeSetting = 209,

        /// <summary>The MemoryTimingCwd1RealTimeSetting control.</summary>
        MemoryTimingCwd1RealTimeSetting = 210,

        /// <summary>The MemoryTimingCwd2RealTimeSetting control.</summary>
        MemoryTimingCwd2RealTimeSetting = 211,

        /// <summary>The MemoryTimingTfawaRealTimeSetting control.</summary>
        MemoryTimingTfawaRealTimeSetting = 212,

        /// <summary>The MemoryTimingTrrd1RealTimeSetting control.</summary>
        MemoryTimingTrrd1RealTimeSetting = 213,

        /// <summary>The MemoryTimingTrrd2RealTimeSetting control.</summary>
        MemoryTimingTrrd2RealTimeSetting = 214,

        /// <summary>The MemoryTimingTrrd3RealTimeSetting control.</summary>
        MemoryTimingTrrd3RealTimeSetting = 215,

        /// <summary>The MemoryTimingTrrd4RealTimeSetting control.</summary>
        MemoryTimingTrrd4RealTimeSetting = 216,

        /// <summary>The MemoryTimingTwtrRealTimeSetting control.</summary>
        MemoryTimingTwtrRealTimeSetting = 217,

        /// <summary>The AGTActiveCoreOverclockFrequencyRatio control.</summary>
        AGTActiveCoreOverclockFrequencyRatio = 300,

        /// <summary>The CoreVoltageMode control.</summary>
        CoreVoltageMode = 301,

        /// <summary>The CoreVoltageOverride control.</summary>
        CoreVoltageOverride = 302,

        /// <summary>The CoreVoltageTarget control.</summary>
        CoreVoltageTarget = 303,

        /// <summary>The Eist control.</summary>
        Eist = 304,

        /// <summary>The EnableSpecifyFrequencyRanges control.</summary>
        EnableSpecifyFrequencyRanges = 305,

        /// <summary>The GraphicsDf3IccMax control.</summary>
        GraphicsDf3IccMax = 306,

        /// <summary>The GraphicsSlowSlewRateIccMax control.</summary>
        GraphicsSlowSlewRateIccMax = 307,

        /// <summary>The GraphicsVoltageMode control.</summary>
        GraphicsVoltageMode = 308,

        /// <summary>The GraphicsVoltageOffset control.</summary>
        GraphicsVoltageOffset = 309,

        /// <summary>The GraphicsVoltageOverride control.</summary>
        GraphicsVoltageOverride = 310,

        /// <summary>The GraphicsVoltageTarget control.</summary>
        GraphicsVoltageTarget = 311,

        /// <summary>The IrmCurrentTimingIndex control.</summary>
        IrmCurrentTimingIndex = 312,

        /// <summary>The MaxNonTurboOcRatio control.</summary>
        MaxNonTurboOcRatio = 313,

        /// <summary>The NehalemCpuTdc control.</summary>
        NehalemCpuTdc = 314,

        /// <summary>The NehalemCpuTdcAssert control.</summary>
        NehalemCpuTdcAssert = 315,

        /// <summary>The NehalemCpuTdp control.</summary>
        NehalemCpuTdp = 316,

        /// <summary>The PackageAvxRatioOffset control.</summary>
        PackageAvxRatioOffset = 317,

        /// <summary>The PackageCoreVoltageMode control.</summary>
        PackageCoreVoltageMode = 318,

        /// <summary>The PackageCoreVoltageOffset control.</summary>
        PackageCoreVoltageOffset = 319,

        /// <summary>The PackageCoreVoltageOverride control.</summary>
        PackageCoreVoltageOverride = 320,

        /// <summary>The PackageForceSyncHTFreqRatiosToPackageMode control.</summary>
        PackageForceSyncHTFreqRatiosToPackageMode = 321,

        /// <summary>The PackageTdpLimitEnable control.</summary>
        PackageTdpLimitEnable = 322,

        /// <summary>The PackageTdpLimitWindow control.</summary>
        PackageTdpLimitWindow = 323,

        /// <summary>The PldmIccMax control.</summary>
        PldmIccMax = 324,

        /// <summary>The ProcessorIccMaxOvervoltageMode control.</summary>
        ProcessorIccMaxOvervoltageMode = 325,

        /// <summary>The ProcessorLongIccMax control.</summary>
        ProcessorLongIccMax = 326,

        /// <summary>The ProcessorOverclockRatio control.</summary>
        ProcessorOverclockRatio = 327,

        /// <summary>The ProcessorShortIccMax control.</summary>
        ProcessorShortIccMax = 328,

        /// <summary>The ProcessorVrIcc control.</summary>
        ProcessorVrIcc = 329,

        /// <summary>The RefClkMultiplier control.</summary>
        RefClkMultiplier = 330,

        /// <summary>The RefClkRatioCtrl control.</summary>
        RefClkRatioCtrl = 331,

        /// <summary>The RingVoltageMode control.</summary>
        RingVoltageMode = 332,

        /// <summary>The RingVoltageOverride control.</summary>
        RingVoltageOverride = 333,

        /// <summary>The RingVoltageTarget control.</summary>
        RingVoltageTarget = 334,

        /// <summary>The SandybridgeGfxMSROverride control.</summary>
        SandybridgeGfxMSROverride = 335,

        /// <summary>The SandybridgeGfxMaxOverclockRatio control.</summary>
        SandybridgeGfxMaxOverclockRatio = 336,

        /// <summary>The SandybridgeGfxMinOverclockRatio control.</summary>
        SandybridgeGfxMinOverclockRatio = 337,

        /// <summary>The SandybridgeIAMSROverride control.</summary>
        SandybridgeIAMSROverride = 338,

        /// <summary>The SandybridgeIAMaxOverclockRatio control.</summary>
        SandybridgeIAMaxOverclockRatio = 339,

        /// <summary>The SandybridgeIAMinOverclockRatio control.</summary>
        SandybridgeIAMinOverclockRatio = 340,

        /// <summary>The SystemAgentVoltageMode control.</summary>
        SystemAgentVoltageMode = 341,

        /// <summary>The SystemAgentVoltageOverride control.</summary>
        SystemAgentVoltageOverride = 342,

        /// <summary>The SystemAgentVoltageTarget control.</summary>
        SystemAgentVoltageTarget = 343,

        /// <summary>The UncoreRatio control.</summary>
        UncoreRatio = 344,
    }
}
