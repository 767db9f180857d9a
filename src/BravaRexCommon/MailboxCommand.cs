namespace BravaRex.Common
{
    /// <summary>
    /// The command byte of an overclocking mailbox request (bits 39:32 of the request).
    /// </summary>
    public enum MailboxCommand : byte
    {
        /// <summary>Reads the ratio offset of a domain.</summary>
        ReadRatioOffset = 0x1A,

        /// <summary>Writes the ratio offset of a domain (the AVX ratio offset).</summary>
        WriteRatioOffset = 0x1B,

        /// <summary>Reads the runtime settings of a domain.</summary>
        ReadRuntimeCommands = 0x18,

        /// <summary>Writes the runtime settings of a domain.</summary>
        WriteRuntimeCommands = 0x19,

        /// <summary>Reads the core ratio offset applied before the voltage id logic.</summary>
        CoreRatioOffsetBeforeLogicVoltageId = 0x20,

        /// <summary>Reads the graphics ratio offset applied before the voltage id logic.</summary>
        GraphicsRatioOffsetBeforeLogicVoltageId = 0x21,

        /// <summary>Reads the ring ratio offset applied before the voltage id logic.</summary>
        RingRatioOffsetBeforeLogicVoltageId = 0x22,

        /// <summary>Reads the system agent ratio offset applied before the voltage id logic.</summary>
        SystemAgentRatioOffsetBeforeLogicVoltageId = 0x23,

        /// <summary>Reads the PLDM current limit.</summary>
        PldmIccMax = 0x24,

        /// <summary>Reads the processor long-duration current limit.</summary>
        ProcessorLongIccMax = 0x25,

        /// <summary>Reads the processor short-duration current limit.</summary>
        ProcessorShortIccMax = 0x26,

        /// <summary>Reads the graphics slow-slew-rate current limit.</summary>
        GraphicsSlowSlewRateIccMax = 0x27,

        /// <summary>Reads the graphics DF3 current limit.</summary>
        GraphicsDf3IccMax = 0x28,
    }
}
