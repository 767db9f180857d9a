namespace BravaRex.Common
{
    /// <summary>
    /// Commands of the overclocking mailbox.
    /// </summary>
    public enum MailboxCommand : uint
    {
        /// <summary>The core ratio offset before the logic voltage id.</summary>
        CoreRatioOffsetBeforeLogicVoltageId,

        /// <summary>The graphics ratio offset before the logic voltage id.</summary>
        GraphicsRatioOffsetBeforeLogicVoltageId,

        /// <summary>The ring ratio offset before the logic voltage id.</summary>
        RingRatioOffsetBeforeLogicVoltageId,

        /// <summary>The system agent ratio offset before the logic voltage id.</summary>
        SystemAgentRatioOffsetBeforeLogicVoltageId,

        /// <summary>The PLDM current limit.</summary>
        PldmIccMax,

        /// <summary>The processor long-duration current limit.</summary>
        ProcessorLongIccMax,

        /// <summary>The processor short-duration current limit.</summary>
        ProcessorShortIccMax,

        /// <summary>The graphics slow-slew-rate current limit.</summary>
        GraphicsSlowSlewRateIccMax,

        /// <summary>The graphics DF3 current limit.</summary>
        GraphicsDf3IccMax,
    }
}
