namespace BravaRex.Common
{
    /// <summary>
    /// Processor families, in the order of their release: the code compares members with &lt; and
    /// &gt;=, so a later family has a larger value. A second name for the same family shares its value.
    /// </summary>
    public enum ProcessorFamily
    {
        /// <summary>The family is not known.</summary>
        Unknown = 0,

        /// <summary>A client processor of the generation before Sandy Bridge.</summary>
        Processor,

        /// <summary>An extreme-edition processor of the generation before Sandy Bridge.</summary>
        ProcessorE,

        /// <summary>A Celeron processor of the generation before Sandy Bridge.</summary>
        ProcessorCeleron,

        /// <summary>A Xeon processor of the generation before Sandy Bridge.</summary>
        ProcessorXeon,

        /// <summary>Sandy Bridge client.</summary>
        SandyBridgeClient,

        /// <summary>Sandy Bridge client, second name.</summary>
        SandybridgeProcessor = SandyBridgeClient,

        /// <summary>Sandy Bridge-E.</summary>
        SandyBridgeE,

        /// <summary>Ivy Bridge.</summary>
        IVB,

        /// <summary>Haswell.</summary>
        HSW,

        /// <summary>Haswell, second name.</summary>
        HaswellProcessor = HSW,

        /// <summary>Broadwell.</summary>
        BroadwellProcessor,

        /// <summary>Skylake.</summary>
        SkylakeProcessor,

        /// <summary>Skylake-X.</summary>
        SkylakeXProcessor,

        /// <summary>Kaby Lake.</summary>
        KabylakeProcessor,

        /// <summary>Kaby Lake, second name.</summary>
        Kbl = KabylakeProcessor,

        /// <summary>Comet Lake.</summary>
        CometlakeProcessor,

        /// <summary>Meteor Lake.</summary>
        Mtl,
    }
}
