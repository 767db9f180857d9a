namespace BravaRex.HardwareAccess
{
    using System.Collections.Generic;
    using System.Linq;

    using BravaRex.Common;
    using BravaRex.HardwareAccessInterfaces;

    /// <summary>
    /// The real-time device for the controls held in model-specific registers: the short package
    /// power limit (control 47) in PlatformPowerLimit1, counted in eighths of a watt, as tuning
    /// aggregation writes it. The value read at start is the control's default.
    /// </summary>
    public class MsrTuning : IHardwareAccessDevice
    {
        /// <summary>
        /// The largest whole watt the 15-bit field holds.
        /// </summary>
        private const int MaximumWatts = 4095;

        /// <summary>
        /// The register access.
        /// </summary>
        private readonly IMsrAccess msrAccess;

        /// <summary>
        /// The watts the power limit accepts.
        /// </summary>
        private readonly List<decimal> supportedWatts = Enumerable.Range(0, MaximumWatts + 1).Select(v => (decimal)v).ToList();

        /// <summary>
        /// The power limit read at start.
        /// </summary>
        private readonly decimal bootValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="MsrTuning"/> class.
        /// </summary>
        /// <param name="msrAccess">The register access.</param>
        public MsrTuning(IMsrAccess msrAccess)
        {
            Contract.Assert(msrAccess != null, "msrAccess must not be null");
            this.msrAccess = msrAccess;
            this.bootValue = this.GetTuningControlByID((uint)TuningControlId.PackageShortTdpLimit);
        }

        public bool SuppliesDefaultValue
        {
            get { return false; }
        }

        public bool IsRealTimeDevice
        {
            get { return true; }
        }

        public bool PromiscuousListener
        {
            get { return false; }
        }

        public IEnumerable<TuningControlData> TuningControls
        {
            get
            {
                return new List<TuningControlData>
                {
                    new TuningControlData
                    {
                        ControlId = (uint)TuningControlId.PackageShortTdpLimit,
                        Active = this.GetTuningControlByID((uint)TuningControlId.PackageShortTdpLimit),
                        Default = this.bootValue,
                        AtBoot = this.bootValue,
                        SupportedValues = this.supportedWatts,
                        Settable = true,
                    },
                };
            }
        }

        public WriteResult Write(uint controlId, decimal value)
        {
            if (controlId != (uint)TuningControlId.PackageShortTdpLimit)
            {
                return WriteResult.DontCare;
            }

            return this.msrAccess.WriteMsr(MsrFieldId.PlatformPowerLimit1, (ulong)(value * 8m)) == 0 ? WriteResult.Success : WriteResult.Failed;
        }

        public decimal GetTuningControlByID(uint controlID)
        {
            Contract.Assert(controlID == (uint)TuningControlId.PackageShortTdpLimit, "MsrTuning serves only the short package power limit");
            return this.msrAccess.ReadMsr(MsrFieldId.PlatformPowerLimit1) / 8m;
        }
    }
}
