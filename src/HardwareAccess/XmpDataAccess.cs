namespace BravaRex.HardwareAccess
{
    using System.Collections.Generic;
    using System.Linq;

    using BravaRex.Common;
    using BravaRex.HardwareServices;

    /// <summary>
    /// The two memory profiles, as the firmware reports them through ACPI (profile ids 1 and 2).
    /// </summary>
    public class XmpDataAccess : IXmpDataAccess
    {
        /// <summary>
        /// The ACPI service.
        /// </summary>
        private readonly IAcpiHardwareService acpiService;

        /// <summary>
        /// Initializes a new instance of the <see cref="XmpDataAccess"/> class.
        /// </summary>
        /// <param name="acpiService">The ACPI service.</param>
        public XmpDataAccess(IAcpiHardwareService acpiService)
        {
            Contract.Assert(acpiService != null, "acpiService must not be null");
            this.acpiService = acpiService;
        }

        public IEnumerable<XmpControlData> Profile1Values
        {
            get { return this.ReadProfile(1); }
        }

        public IEnumerable<XmpControlData> Profile2Values
        {
            get { return this.ReadProfile(2); }
        }

        /// <summary>
        /// Reads one profile; a profile the firmware does not report is empty.
        /// </summary>
        /// <param name="profileId">The profile id.</param>
        /// <returns>The profile's control values.</returns>
        private IEnumerable<XmpControlData> ReadProfile(uint profileId)
        {
            uint errorCode;
            byte[] data;
            this.acpiService.GetXmpData(profileId, out errorCode, out data);
            if (errorCode != 0 || data == null)
            {
                return new List<XmpControlData>();
            }

            return AcpiHardwareSerialization.FromGetXmpData(data)
                .Select(v => new XmpControlData
                {
                    ControlId = v.ControlId,
                    Precision = v.Precision,
                    Value = v.DisplayValue,
                    FormattedValue = AcpiHwInit.Scale(v.DisplayValue, v.Precision),
                })
                .ToList();
        }
    }
}
