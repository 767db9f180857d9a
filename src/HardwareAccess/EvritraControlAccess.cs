namespace BravaRex.HardwareAccess
{
    using BravaRex.Common;
    using BravaRex.HardwareServices;

    /// <summary>
    /// The vendor utility's support flag, profile and lighting over the Evritra SMI service, queried
    /// through the SMI port the ACPI layer reports. A system that gives no identity has no support.
    /// </summary>
    public class EvritraControlAccess : IEvritraControlAccess
    {
        /// <summary>
        /// The Evritra SMI service.
        /// </summary>
        private readonly IEvritraSmiService smiService;

        /// <summary>
        /// The ACPI initialization data, which holds the SMI port.
        /// </summary>
        private readonly IAcpiHwInit acpiHwInit;

        /// <summary>
        /// Initializes a new instance of the <see cref="EvritraControlAccess"/> class.
        /// </summary>
        /// <param name="smiService">The Evritra SMI service.</param>
        /// <param name="acpiHwInit">The ACPI initialization data.</param>
        public EvritraControlAccess(IEvritraSmiService smiService, IAcpiHwInit acpiHwInit)
        {
            Contract.Assert(smiService != null, "smiService must not be null");
            Contract.Assert(acpiHwInit != null, "acpiHwInit must not be null");
            this.smiService = smiService;
            this.acpiHwInit = acpiHwInit;
        }

        /// <summary>
        /// Gets the SMI port.
        /// </summary>
        private ushort Port
        {
            get { return (ushort)this.acpiHwInit.SmiAddress; }
        }

        public bool GetUtilitySupportFlag()
        {
            return this.smiService.GetSystemIdentity(this.Port) != 0;
        }

        public uint GetMaximumProfile()
        {
            return this.smiService.GetMaximumProfile(this.Port);
        }

        public uint GetActiveLedColor()
        {
            return this.smiService.GetActiveLedColor(this.Port);
        }

        public void SetActiveLedColor(uint colorCode)
        {
            this.smiService.SetActiveLedColor(this.Port, colorCode);
        }
    }
}
