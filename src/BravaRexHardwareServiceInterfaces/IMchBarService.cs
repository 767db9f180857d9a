namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Defines the kinds of data that can be read from or written to the MCHBAR.
    /// </summary>
    public enum MchBarOffset : uint
    {
        /// <summary>
        /// Turbo Graphics Performance Status MSR.
        /// </summary>
        TurboGraphicsPerfStatus = 0,

        /// <summary>
        /// Memory Frequency Register.
        /// </summary>
        MemoryFrequency,

        /// <summary>
        /// DDR High Memory Frequency.
        /// </summary>
        DDRHighMemFreq,

        /// <summary>
        /// Real Time Turbo Ratio.
        /// </summary>
        RealTimeMaxTurboRatio,

        /// <summary>
        /// Short Term Power Limit.
        /// </summary>
        ShortTurboPowerLimit,

        /// <summary>
        /// Extended Turbo Power Limit.
        /// </summary>
        ExtendedTurboPowerLimit,

        /// <summary>
        /// Graphics Performance Limit Factor.
        /// </summary>
        GraphicsPerfLimit,

        /// <summary>
        /// Graphics TCC Offset.
        /// </summary>
        GraphicsTccOffset,

        /// <summary>
        /// eDRAM PLL Ratio.
        /// </summary>
        EdramPllRatio,

        /// <summary>
        /// GT Ratio Turbo Ratio Limit.
        /// </summary>
        GraphicsTurboRatioLimit,

        /// <summary>
        /// Offset in new MCHBAR for BIOS Mailbox Interface.
        /// </summary>
        BiosMailboxInterfaceRegister,

        /// <summary>
        /// Offset in new MCHBAR for BIOS Mailbox Data register.
        /// </summary>
        BiosMailboxDataRegister,

        /// <summary>
        /// Offset in MCHBAR for Reference Clock Frequency.
        /// </summary>
        ReferenceClockFrequency,
    }

    /// <summary>
    /// Defines the mapping of all operations that OC MCHBAR implementation 
    /// must support.
    /// </summary>
    public interface IMchBarService
    {
        /// <summary>
        /// Read memory mapped in OC mail bar register.
        /// </summary>
        /// <param name="offset">Indicates what kind of data is being read from the MCHBAR.</param>
        /// <param name="dataWidthInBytes">Size of data to read from the MCHBAR.</param>
        /// <returns>Configuration data.</returns>
        uint ReadMchBarOffset(MchBarOffset offset, uint dataWidthInBytes);

        /// <summary>
        /// Read memory mapped in OC mail bar register.
        /// </summary>
        /// <param name="offset">Indicates what kind of data is being read from the MCHBAR.</param>
        /// <param name="value">Value to be set.</param>
        /// <param name="dataWidthInBytes">Size of data to write into the MCHBAR.</param>
        /// <returns>Driver error code.</returns>
        uint WriteMchBarOffset(MchBarOffset offset, uint value, uint dataWidthInBytes);
    }
}
