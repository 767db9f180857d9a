using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Defines the clock usage types.
    /// </summary>
    public enum IccClockUsage
    {
        /// <summary>
        /// Base clock.
        /// </summary>
        BCLK,

        /// <summary>
        /// Direct-Media Interface.
        /// </summary>
        DMI,

        /// <summary>
        /// PCIe graphics.
        /// </summary>
        PEG,

        /// <summary>
        /// PCI Express.
        /// </summary>
        PCIE,

        /// <summary>
        /// PCI 33MHz bus.
        /// </summary>
        PCI33,

        /// <summary>
        /// Reserved.
        /// </summary>
        Reserved0,

        /// <summary>
        /// Serial ATA.
        /// </summary>
        SATA,

        /// <summary>
        /// USB3.
        /// </summary>
        USB3,

        /// <summary>
        /// Graphics clock.
        /// </summary>
        Gfx,

        /// <summary>
        /// Graphics clock (Bending).
        /// </summary>
        GfxBending,

        /// <summary>
        /// 27MHz Clock.
        /// </summary>
        TwentySevenMhz
    }

    /// <summary>
    ///  Defines the service interface for this Service
    /// </summary>
    public interface IIccHardwareService
    {
        /// <summary>
        /// Gets clock ID's.
        /// </summary>
        /// <param name="usage">Enum of clock category.</param>
        /// <returns>Enumerable list of clock ID's.</returns>
        IEnumerable<uint> GetClockId(IccClockUsage usage);

        /// <summary>
        /// Gets clock frequencies list for an input clock ID.
        /// </summary>
        /// <param name="clockId">Unique clock ID.</param>
        /// <returns>Enumerable list of clock frequencies.</returns>
        IEnumerable<ulong> GetClockFrequencies(uint clockId);

        /// <summary>
        /// Reads clock frequency for an input clock ID.
        /// </summary>
        /// <param name="clockId">Unique clock ID.</param>
        /// <returns>Clock frequency in hertzs.</returns>
        ulong ReadRuntimeClockSetting(uint clockId);

        /// <summary>
        /// Sets clock frequency for an input clock ID.
        /// </summary>
        /// <param name="clockId">Unique clock ID.</param>
        /// <param name="frequency">Clock Frequency.</param>
        void SetRuntimeClockSetting(uint clockId, ulong frequency);
    }
}
