namespace BravaRex.HardwareAccess
{
    using System.Linq;

    using BravaRex.Common;
    using BravaRex.HardwareAccessInterfaces;

    /// <summary>
    /// The processor's facts, read once by Initialize from CPUID and the model-specific registers.
    /// </summary>
    public class PlatformInformation : IPlatformInformation
    {
        /// <summary>
        /// CPUID leaf of the thermal and power management features.
        /// </summary>
        private const uint PowerManagementLeaf = 6;

        /// <summary>
        /// The core and thread count register.
        /// </summary>
        private const ulong CoreThreadCountAddress = 0x35;

        /// <summary>
        /// The microcode update signature register.
        /// </summary>
        private const ulong MicrocodeSignatureAddress = 0x8B;

        /// <summary>
        /// The platform information register.
        /// </summary>
        private const ulong PlatformInfoAddress = 0xCE;

        /// <summary>
        /// The overclocking bins register.
        /// </summary>
        private const ulong OverclockingBinsAddress = 0x194;

        /// <summary>
        /// IA32_MISC_ENABLE.
        /// </summary>
        private const ulong MiscEnableAddress = 0x1A0;

        /// <summary>
        /// IA32_PM_ENABLE, whose bit 0 enables hardware P-states.
        /// </summary>
        private const ulong PmEnableAddress = 0x770;

        /// <summary>
        /// The register access.
        /// </summary>
        private readonly IMsrAccess msrAccess;

        /// <summary>
        /// Initializes a new instance of the <see cref="PlatformInformation"/> class.
        /// </summary>
        /// <param name="msrAccess">The register access.</param>
        public PlatformInformation(IMsrAccess msrAccess)
        {
            Contract.Assert(msrAccess != null, "msrAccess must not be null");
            this.msrAccess = msrAccess;
        }

        public bool IsEngineeringSample { get; private set; }

        public bool IsUnlockedPart { get; private set; }

        public bool IsTurboCapable { get; private set; }

        public bool EistIsEnabled { get; private set; }

        public bool TurboIsEnabled { get; private set; }

        public bool OverclockingIsEnabled { get; private set; }

        public bool IsConfigTdpSupported { get; private set; }

        public bool IsMemoryRatioMultiplierSupported { get; private set; }

        public bool IsEdRamEnabled { get; private set; }

        public ProcessorFamily ProcessorFamily { get; private set; }

        public ProcessorModel ProcessorModel { get; private set; }

        public ulong ProcessorPlatformId { get; private set; }

        public ProcessorConstants ProcessorConstants { get; private set; }

        public uint NumPhysicalCpuCores { get; private set; }

        public uint NumLogicalCpuCores { get; private set; }

        public int NumAllowedOCTurboBins { get; private set; }

        public uint MaxCoreSupported { get; private set; }

        public int MicrocodeUpdate { get; private set; }

        public bool FavoredCoreSupported { get; set; }

        public bool HwpEnabled { get; set; }

        public bool IsPerCoreVoltageEnabled { get; set; }

        public bool IsRealTimeMemoryEnabled { get; set; }

        public bool IsRealTimeMemoryMMIOEnabled { get; set; }

        public bool TVBMsrData { get; set; }

        /// <summary>
        /// Reads the processor's facts.
        /// </summary>
        public void Initialize()
        {
            this.ProcessorFamily = this.msrAccess.GetProcessorFamily();
            this.ProcessorModel = this.msrAccess.GetProcessorModel();
            this.ProcessorPlatformId = this.msrAccess.GetProcessorPlatformId();
            this.ProcessorConstants = new ProcessorConstants
            {
                IsServer = this.ProcessorFamily == ProcessorFamily.ProcessorXeon || this.ProcessorFamily == ProcessorFamily.SkylakeXProcessor
                    || this.ProcessorModel == ProcessorModel.BroadwellEP || this.ProcessorModel == ProcessorModel.SkylakeServer,
            };

            // Bits 15:0 count the threads, bits 31:16 the cores.
            ulong coreThreadCount = this.msrAccess.ReadMsr(CoreThreadCountAddress);
            this.NumLogicalCpuCores = (uint)(coreThreadCount & 0xFFFF);
            this.NumPhysicalCpuCores = (uint)((coreThreadCount >> 16) & 0xFFFF);
            this.MaxCoreSupported = this.NumPhysicalCpuCores;

            uint powerManagement = this.msrAccess.ReadCpuInfo(PowerManagementLeaf).FirstOrDefault();
            this.IsTurboCapable = (powerManagement & 0x2) != 0;
            this.FavoredCoreSupported = (powerManagement & 0x4000) != 0;
            this.ProcessorConstants.SupportsFavoredCoreRatio = this.FavoredCoreSupported;

            // Bit 16 enables enhanced SpeedStep; bit 38 disables turbo.
            this.EistIsEnabled = this.msrAccess.ReadMsr(MiscEnableAddress, 16, 1) == 1;
            this.TurboIsEnabled = this.msrAccess.ReadMsr(MiscEnableAddress, 38, 1) == 0;

            // Bit 28 makes the turbo ratio limits programmable; bits 34:33 count the configurable TDP levels.
            this.IsUnlockedPart = this.msrAccess.ReadMsr(PlatformInfoAddress, 28, 1) == 1;
            this.IsConfigTdpSupported = this.msrAccess.ReadMsr(PlatformInfoAddress, 33, 2) != 0;
            this.OverclockingIsEnabled = this.IsUnlockedPart;
            this.NumAllowedOCTurboBins = (int)this.msrAccess.ReadMsr(OverclockingBinsAddress, 17, 3);

            this.MicrocodeUpdate = (int)(this.msrAccess.ReadMsr(MicrocodeSignatureAddress) >> 32);
            this.HwpEnabled = this.msrAccess.ReadMsr(PmEnableAddress, 0, 1) == 1;

            Log.LogInformation(
                "Platform: {0} {1}, {2} cores, {3} threads, unlocked {4}, turbo {5}",
                this.ProcessorFamily,
                this.ProcessorModel,
                this.NumPhysicalCpuCores,
                this.NumLogicalCpuCores,
                this.IsUnlockedPart,
                this.TurboIsEnabled);
        }
    }
}
